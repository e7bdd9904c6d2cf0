/*
 * Holds a unit's AI state: its home position, quest and dialog ids, a list of jobs and an attack
 * list. AIJob stores its target unit, location and quests as ids for saving and resolves them to
 * objects on first read, caching the result. UnitAIData converts the home position through
 * Vector3Data, turns lists that load as null into empty ones and starts a fresh attack list after
 * each load. CompleteJob removes a job and marks its quests complete on the job's target unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Milelix.Rpg
{
    [Serializable]
    public class AIJob: ISerializable
    {
        public AIJobTypes Type;
        public ulong TargetObjectID;
        public int TargetLocationID;
        public float StartTime;
        public float BreakTime;
        [JsonIgnore]
        UnitState _targetUnit;
        [JsonIgnore]
        LocationConfig _locationConfig;
        [JsonIgnore]
        List<QuestConfig> _questsForCompleting;
        public List<int> QuestsForCompletingID = new List<int>();

        [JsonIgnore]
        public UnitState TargetUnit
        {
            get
            {
                if(_targetUnit != null)
                {
                    return _targetUnit;
                }
                _targetUnit = Logic.GameState.World.UnitStatesData.FirstOrDefault(x => x.Id == TargetObjectID);
                return _targetUnit;
            }
            set
            {
                _targetUnit = value;
                if (_targetUnit != null)
                {
                    TargetObjectID = _targetUnit.Id;
                }
            }
        }
        [JsonIgnore]
        public LocationConfig LocationConfig
        {
            get
            {
                if(_locationConfig != null)
                {
                    return _locationConfig;
                }
                _locationConfig = ConfigRoster.I.TryGet<LocationConfig>(TargetLocationID);
                return _locationConfig;
            }
            set
            {
                _locationConfig = value;
                if (_locationConfig != null)
                {
                    TargetLocationID = _locationConfig.Id;
                }
            }
        }
        [JsonIgnore]
        public IEnumerable<QuestConfig> QuestsForCompleting
        {
            get
            {
                if(_questsForCompleting == null)
                {
                    _questsForCompleting = new List<QuestConfig>();
                    foreach (var id in QuestsForCompletingID)
                    {
                        _questsForCompleting.Add(ConfigRoster.I.TryGet<QuestConfig>(id));
                    }
                }
                return _questsForCompleting;
            }
            set
            {
                _questsForCompleting = new List<QuestConfig>();
                QuestsForCompletingID = new List<int>();
                foreach (var item in value)
                {
                    _questsForCompleting.Add(item);
                    QuestsForCompletingID.Add(item.Id);
                }
            }
        }
        public void OnBeforeSerialize()
        {
        }
        public void OnAfterDeserialize()
        {
            // JSON can carry an explicit null for the list, which the field initializer does not
            // cover.
            if(QuestsForCompletingID == null)
            {
                QuestsForCompletingID = new List<int>();
            }
        }
    }

    public class UnitAIData : ISerializable
    {
        public Vector3Data HomePosData;

        [JsonIgnore]
        public Vector3 HomePosition;

        public List<int> ActiveQuestsData = new List<int>();
        public List<int> CompletedQuestsData = new List<int>();
        public List<int> CompletedDialogsData = new List<int>();
        public List<AIJob> Jobs = new List<AIJob>();

        [JsonIgnore]
        public Dictionary<UnitState, float> AttackList = new Dictionary<UnitState, float>();

        public UnitAIData()
        {
        }

        public void OnBeforeSerialize()
        {
            // HomePosition is copied into the saved form only here, so HomePosData holds whatever
            // value the last save took.
            HomePosData = Vector3Data.Create(HomePosition);
        }

        public void OnAfterDeserialize()
        {
            if(Jobs == null)
            {
                Jobs = new List<AIJob>();
            }
            if (ActiveQuestsData == null)
            {
                ActiveQuestsData = new List<int>();
            }
            if (CompletedQuestsData == null)
            {
                CompletedQuestsData = new List<int>();
            }
            if (CompletedDialogsData == null)
            {
                CompletedDialogsData = new List<int>();
            }
            AttackList = new Dictionary<UnitState, float>();
            HomePosition = HomePosData.Get();
        }

        public void CompleteJob(AIJob job)
        {
            // The quests are marked complete on the target unit, not on this unit; a target no
            // longer in the world completes none.
            Jobs.Remove(job);
            foreach (var quest in job.QuestsForCompleting)
            {
                job.TargetUnit?.UnitAIData.CompleteQuest(quest);
            }
        }

        /// <summary>
        /// Called on the target unit's instance, which C# allows because it is the same class. A
        /// quest that is already recorded is ignored, so the list has no duplicates.
        /// </summary>
        void CompleteQuest(QuestConfig questConfig)
        {
            if(CompletedQuestsData.Contains(questConfig.Id))
            {
                return;
            }
            CompletedQuestsData.Add(questConfig.Id);
        }
    }
}
