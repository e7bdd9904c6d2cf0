/*
 * Dialog assets and their serializable parts. A dialog is offered when it is not already completed
 * (if OnlyOnce is set) and any one of its start conditions holds. Each condition requires some
 * quests to be done by the player and others not done. Phrases and answers carry text keys
 * prefixed with the Dialogs/ category. ApplyResult uses only the job fields and CompleteQuests of
 * a result, adding an AI job to the NPC.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "DialogConfig", menuName = "RpgBase/Unit/DialogConfig")]
    public class DialogConfig : EntityConfig
    {
        [Tooltip("Диалог доступен если выполнено любое из этих условий")]
        public DialogStartCondition[] StartCondition;

        [Tooltip("ИИ сам подойдет и начнет диалог если условия выполнены")]
        public bool AutoStart;

        public DialogPhrase[] Phrases;
        public DialogAnswer[] Answers;
        public bool OnlyOnce = true;

        public bool CheckStartConditions(UnitState player, UnitState npc)
        {
            // Completion is looked up by dialog id in the NPC's AI data, so OnlyOnce is tracked
            // per NPC.
            if (this.OnlyOnce && npc.UnitAIData.CompletedDialogsData.Contains(Id)) return false;
            // Conditions are combined with OR, and the first one that passes returns true. An
            // empty StartCondition array makes the dialog unavailable.
            foreach (var condition in StartCondition)
            {
                if (condition.CheckStartConditions(player, npc))
                {
                    return true;
                }
            }

            return false;
        }
    }

    [System.Serializable]
    public class DialogPhrase
    {
        public string TextKey;
        public bool Player;
        /// <summary>
        /// Prefixes the category, so TextKey greet gives Dialogs/greet.
        /// </summary>
        public string TextKeyWithCategory => "Dialogs/" + this.TextKey;
    }

    [System.Serializable]
    public class DialogAnswer
    {
        [Tooltip("Если пустой то автоматически применяем результат")] public string TextKey;
        public DialogResult Result;
        public string TextKeyWithCategory => "Dialogs/" + this.TextKey;
    }

    [System.Serializable]
    public class DialogResult
    {
        public DialogConfig NextDialog;
        public QuestConfig[] ActivateQuests;
        public QuestConfig[] CompleteQuests;
        public QuestConfig[] FailQuests;

        [Tooltip("Предметы которые получит игрок от ИИ. При отрицательном значении, ИИ получит предметы от игрока")]
        public InventoryItemStack[] PlayerInventoryDelta;

        public AIJobTypes ActivateJob;
        public LocationConfig ActivateJobLocation;
        public AIJobTypes DisableJob;

        public void ApplyResult(UnitState player, UnitState npc)
        {
            // None means the result adds no job. Otherwise CompleteQuests is handed to the new job
            // as QuestsForCompleting.
            if (ActivateJob != AIJobTypes.None)
            {
                var job = new AIJob { Type = ActivateJob };
                job.QuestsForCompleting = CompleteQuests;
                // Only escort and guide jobs get a target, and both target the player. Only the
                // guide job also receives ActivateJobLocation; any other job type is added with
                // neither.
                switch (ActivateJob)
                {
                    case AIJobTypes.EscortUnit:
                        job.TargetUnit = player;
                        break;
                    case AIJobTypes.GuidToPlace:
                        job.TargetUnit = player;
                        job.LocationConfig = ActivateJobLocation;
                        break;
                }

                npc.UnitAIData.Jobs.Add(job);
            }
        }
    }


    [System.Serializable]
    public class DialogStartCondition
    {
        [Tooltip("Все перечисленные квесты должны быть не выполнены")]
        public QuestConfig[] NoCompleteQuests;

        [Tooltip("Все перечисленные квесты должны быть выполнены")]
        public QuestConfig[] CompleteQuests;

        /// <summary>
        /// Both lists are checked against the player's completed quests. Every NoCompleteQuests
        /// entry must be absent and every CompleteQuests entry present, so a condition with two
        /// empty lists always passes.
        /// </summary>
        public bool CheckStartConditions(UnitState player, UnitState npc)
        {
            // Any listed quest that is already completed rejects the condition at once.
            foreach (var quest in NoCompleteQuests)
            {
                if (player.UnitAIData.CompletedQuestsData.Contains(quest.Id)) return false;
            }

            foreach (var quest in CompleteQuests)
            {
                if (player.UnitAIData.CompletedQuestsData.Contains(quest.Id) == false) return false;
            }

            return true;
        }
    }
}
