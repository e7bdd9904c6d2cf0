/*
 * Sets Unity's global time scale to the smallest MaxTimeScale among registered limits, capped at
 * 1. It recomputes whenever a limit is added or removed, or changes value through its
 * OnValueChanged event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DZTimeScale
{
    public class TimeScaleLimit
    {
        /// <summary>
        /// Raised by the setter on every assignment, even when the value is unchanged; the
        /// constructor sets the field directly without raising it.
        /// </summary>
        public System.Action OnValueChanged;

        private float _maxTimeScale;

        public float MaxTimeScale
        {
            get { return _maxTimeScale; }
            set
            {
                _maxTimeScale = value;
                if (OnValueChanged != null)
                    OnValueChanged();
            }
        }

        public TimeScaleLimit(float maxTimeScale)
        {
            _maxTimeScale = maxTimeScale;
        }
    }


    public class TimeScaleManager
    {
        private static List<TimeScaleLimit> _limits = new List<TimeScaleLimit>();

        

        public static void Add(TimeScaleLimit limit)
        {
            // A duplicate add is ignored so the handler is not subscribed twice.
            if (_limits.Contains(limit))
                return;
            _limits.Add(limit);
            if (limit != null)
                limit.OnValueChanged += RecalcCurrentTimeScale;
            RecalcCurrentTimeScale();
        }

        public static void Remove(TimeScaleLimit limit)
        {
            _limits.Remove(limit);
            if (limit != null)
                limit.OnValueChanged -= RecalcCurrentTimeScale;
            RecalcCurrentTimeScale();
        }

        private static void RecalcCurrentTimeScale()
        {
            var currentResult = 1f;

            if (_limits.Count > 0)
                foreach (var limit in _limits)
                    if (limit.MaxTimeScale < currentResult)
                        currentResult = limit.MaxTimeScale;

            Time.timeScale = currentResult;
            // The physics step scales with time: 0.5 gives 0.015, and with no limits the values
            // are 1 and 0.03. A scale of 0.01 gives 0.0003, which is raised to the 0.001 floor.
            Time.fixedDeltaTime = Mathf.Clamp(currentResult * 0.03f, 0.001f, 0.03f);
        }
    }
}
