// Stand-in for the Unity engine's AnimationCurve/Keyframe (Hermite evaluation) and Gradient (evaluated over its default white keys).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// Keys are set only by the constructor in this stub; Unity's AnimationCurve can also
        /// change them afterwards through keys, AddKey and MoveKey.
        /// </summary>
        Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys) { m_Keys = (Keyframe[])(keys ?? new Keyframe[0]).Clone(); Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); }
        public AnimationCurve() : this(new Keyframe[0]) { }

        public float Evaluate(float t)
        {
            int n = m_Keys.Length;
            if (n == 0) return 0f;
            if (t <= m_Keys[0].time) return m_Keys[0].value;
            if (t >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 1;
            while (m_Keys[i].time < t) i++;
            Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = (t - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt
                 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tan = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tan), new Keyframe(timeEnd, valueEnd, tan, 0f));
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// Nothing here can change these keys, so every gradient evaluates to opaque white; Unity's
        /// Gradient takes new keys through SetKeys, colorKeys and alphaKeys.
        /// </summary>
        GradientColorKey[] m_Color = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_Alpha = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float t)
        {
            Color c = Color.white;
            float a = 1f;
            for (int i = 0; i < m_Color.Length; i++)
            {
                if (i == 0 || t >= m_Color[i].time) c = m_Color[i].color;
                if (i > 0 && t < m_Color[i].time && t > m_Color[i - 1].time)
                { c = Color.Lerp(m_Color[i - 1].color, m_Color[i].color, (t - m_Color[i - 1].time) / (m_Color[i].time - m_Color[i - 1].time)); break; }
                if (t < m_Color[i].time) break;
            }
            for (int i = 0; i < m_Alpha.Length; i++)
            {
                if (i == 0 || t >= m_Alpha[i].time) a = m_Alpha[i].alpha;
                if (i > 0 && t < m_Alpha[i].time && t > m_Alpha[i - 1].time)
                { a = Mathf.Lerp(m_Alpha[i - 1].alpha, m_Alpha[i].alpha, (t - m_Alpha[i - 1].time) / (m_Alpha[i].time - m_Alpha[i - 1].time)); break; }
                if (t < m_Alpha[i].time) break;
            }
            return new Color(c.r, c.g, c.b, a);
        }
    }
}
