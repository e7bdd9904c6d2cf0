/*
 * Fills the item-info dialog from the topmost dialog data each time it is enabled. The first item
 * stack supplies the icon, name and parameter lines, and the first unit, if present, supplies
 * equipment damage. Equipment or food configs then add their modifiers after a blank line.
 */
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Milelix.Rpg
{
    public class ItemInfoUI : MonoBehaviour
    {
        public Image Icon;
        public TMP_Text Name;
        public TMP_Text Description;
        public TMP_Text Parameters;
        public Button Back;
        
        private void OnEnable()
        {
            Back.onClick.AddListener(() => { UIDialogManager.I.Close(); });
            var data = UIDialogManager.I.Current;
            // FirstOrDefault gives null for an empty sequence; the early return then leaves every
            // label with its prefab content.
            var stack = data.Items.FirstOrDefault();
            if (stack == null)
                return;
            
            Icon.sprite = stack.ItemConfig.Icon;
            Name.text = stack.ItemConfig.name.Localize();
            Description.text = "-";
            var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine($"-> {"Cost".Localize()}: {stack.ItemConfig.Price}");
            stringBuilder.AppendLine($"-> {"Count".Localize()}: {stack.Count}");
            stringBuilder.AppendLine("-> " + "Weight".Localize() + ": " +
                                     stack.ItemConfig.Weight.ToShortNotation());

            if (stack.Count  > 1)
            {
                // Example: a weight of 2.5 and a count of 4 give 10, shown as "10".
                var totalWeight = stack.ItemConfig.Weight * stack.Count; 
                stringBuilder.AppendLine("-> " + "TotalWeight".Localize() + ": " +
                                         totalWeight.ToShortNotation());
            }
            
            // ShowItemInfo wraps a possibly null unit in a one-element array, so this can be null
            // even when Units has an element; the check below covers that case.
            var unitState = data.Units.FirstOrDefault();
            var equipmentConfig = (stack.ItemConfig as HumanoidEquipConfig);
            var foodConfig = (stack.ItemConfig as FoodConfig);
            if (equipmentConfig != null)
            {
                stringBuilder.AppendLine("-> " + "Reliability".Localize() + ": " +
                                         equipmentConfig.Health.ToShortNotation());

                if (unitState != null)
                {
                    // Example: a normalized equipment health of 0.75 gives a damaged value of
                    // 0.25, displayed as "25%".
                    var damaged = 1 - unitState.GetEquipNormalizedHealth(equipmentConfig);
                    stringBuilder.AppendLine("-> " + "Damaged".Localize() + ": " +
                                             (damaged * 100).ToShortNotation() + "%");
                }
            }

            stringBuilder.AppendLine();
            if (equipmentConfig != null)
            {
                foreach (var modifier in equipmentConfig.Modifiers)
                {
                    var name = modifier.Type.ToString().Localize();
                    var value = modifier.AdditionalValue;
                    // Equipment modifiers print as signed numbers: 5 gives "+5" before the name,
                    // and a negative value carries its own minus sign from the formatting.
                    stringBuilder.AppendLine((value >= 0 ? "+" : "") + value.ToShortNotation() + " " + name);
                }
            }
            
            if (foodConfig != null)
            {
                foreach (var modifier in foodConfig.Modifiers)
                {
                    var name = modifier.Type.ToString().Localize();
                    var value = modifier.AdditionalValue;
                    // Food modifiers print the sign and the magnitude separately with two spaces,
                    // so -3 becomes "-  3" and 0 becomes "+  0".
                    stringBuilder.AppendLine((value >= 0 ? "+  " : "-  ") + Mathf.Abs(value).ToShortNotation() + " " + name);
                }
            }

            Parameters.text = stringBuilder.ToString();
        }
    }
}
