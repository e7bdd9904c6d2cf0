// Plain stand-in for the Unity engine, written from what the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        [SerializeField] private string _text = "";

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string _text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                _text = text;
            }

            public string text
            {
                get { return _text; }
                set { _text = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private List<OptionData> _options = new List<OptionData>();
        [SerializeField] private int _value;
        [SerializeField] private DropdownEvent _onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return _options; }
            set { _options = value; }
        }

        /// <summary>Kept within the options; setting a different value invokes onValueChanged.</summary>
        public int value
        {
            get { return _value; }
            set
            {
                // With no options, this stub clamps to 0 and invokes onValueChanged if the value
                // was not already 0. TMP_Dropdown in play mode ignores the set and sends nothing
                // in that case.
                int clamped = Math.Max(0, Math.Min(value, _options.Count - 1));
                if (clamped == _value)
                {
                    return;
                }
                _value = clamped;
                _onValueChanged.Invoke(_value);
            }
        }

        public DropdownEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }
    }
}
