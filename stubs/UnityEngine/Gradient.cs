// Plain stand-in for the Unity engine, written from what the game calls.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>
    /// Evaluates colour and alpha keys linearly between them, holding the end values outside them.
    /// Without colour keys the colour is white; without alpha keys the alpha is 1.
    /// </summary>
    [Serializable]
    public class Gradient
    {
        [SerializeField] private GradientColorKey[] _colorKeys = new GradientColorKey[0];
        [SerializeField] private GradientAlphaKey[] _alphaKeys = new GradientAlphaKey[0];

        /// <summary>
        /// Unity's Gradient allows at most eight colour keys and eight alpha keys; this stub keeps
        /// any number.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            _colorKeys = colorKeys == null ? new GradientColorKey[0] : (GradientColorKey[])colorKeys.Clone();
            _alphaKeys = alphaKeys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])alphaKeys.Clone();
            Array.Sort(_colorKeys, (a, b) => a.time.CompareTo(b.time));
            Array.Sort(_alphaKeys, (a, b) => a.time.CompareTo(b.time));
        }

        /// <summary>
        /// This always blends linearly because the stub has no mode, while Unity's Gradient also
        /// has a Fixed mode that steps between keys.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color color = Color.white;
            GradientColorKey[] colors = _colorKeys;
            if (colors != null && colors.Length > 0)
            {
                color = colors[colors.Length - 1].color;
                if (time <= colors[0].time)
                {
                    color = colors[0].color;
                }
                else
                {
                    for (int i = 1; i < colors.Length; i++)
                    {
                        if (time <= colors[i].time)
                        {
                            float t = Fraction(colors[i - 1].time, colors[i].time, time);
                            Color a = colors[i - 1].color;
                            Color b = colors[i].color;
                            color = new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t);
                            break;
                        }
                    }
                }
            }

            color.a = 1f;
            GradientAlphaKey[] alphas = _alphaKeys;
            if (alphas != null && alphas.Length > 0)
            {
                color.a = alphas[alphas.Length - 1].alpha;
                if (time <= alphas[0].time)
                {
                    color.a = alphas[0].alpha;
                }
                else
                {
                    for (int i = 1; i < alphas.Length; i++)
                    {
                        if (time <= alphas[i].time)
                        {
                            float t = Fraction(alphas[i - 1].time, alphas[i].time, time);
                            color.a = alphas[i - 1].alpha + (alphas[i].alpha - alphas[i - 1].alpha) * t;
                            break;
                        }
                    }
                }
            }
            return color;
        }

        private static float Fraction(float from, float to, float time) => to > from ? (time - from) / (to - from) : 1f;
    }
}
