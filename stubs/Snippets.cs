// Stand-in for small outside snippets (Debuger, SingleData, EZCameraShake's camera shake, UGUISpriteAnimation, guide masks): only what the game calls.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Debuger
{
    public static void Log(object message) => Debug.Log(message);
    public static void LogError(object message) => Debug.LogError(message);
}

public class SingleData { }

namespace EZCameraShake
{
    public class CameraShakeInstance
    {
        public float Magnitude, Roughness;
        public float ScaleMagnitude = 1;
    }

    /// <summary>Each frame offsets its object from its rest position by the sum of magnitude x ScaleMagnitude, in a turning direction.</summary>
    public class CameraShaker : MonoBehaviour
    {
        readonly List<CameraShakeInstance> mShakes = new List<CameraShakeInstance>();
        Vector3 mRest;
        int mFrame;

        public static CameraShaker GetInstance(string name) => GameObject.Find(name).GetComponent<CameraShaker>();

        void Awake() => mRest = transform.localPosition;

        public CameraShakeInstance StartShake(float magnitude, float roughness, float fadeInTime)
        {
            var shake = new CameraShakeInstance { Magnitude = magnitude, Roughness = roughness };
            mShakes.Add(shake);
            return shake;
        }

        void Update()
        {
            if (mShakes.Count == 0) return;
            float m = 0;
            foreach (var s in mShakes) m += s.Magnitude * s.ScaleMagnitude;
            float angle = ++mFrame * 2.4f;
            transform.localPosition = mRest + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * m;
        }
    }
}

/// <summary>Once played, puts the next of its frames on its Image every frame, round and round.</summary>
public class UGUISpriteAnimation : MonoBehaviour
{
    public Sprite[] SpriteFrames;
    bool mPlaying;
    int mIndex;

    public void Play()
    {
        mPlaying = true;
        mIndex = 0;
    }

    void Update()
    {
        if (!mPlaying || SpriteFrames.Length == 0) return;
        GetComponent<Image>().sprite = SpriteFrames[mIndex];
        mIndex = (mIndex + 1) % SpriteFrames.Length;
    }
}

/// <summary>Guide mask: its hole shrinks from the screen's size to the target's over ShrinkTime (kept, not drawn).</summary>
public class GuideCtrl : MonoBehaviour
{
    public Image Target;
    public float ShrinkTime = 0.5f;
    public Vector2 MaskSize = new Vector2(Screen.width, Screen.height);
    float mTime;

    void Update()
    {
        mTime += Time.deltaTime;
        float t = ShrinkTime > 0 ? Mathf.Clamp01(mTime / ShrinkTime) : 1;
        // No rect here: the target's size is its scale.
        Vector2 from = new Vector2(Screen.width, Screen.height), to = Target == null ? Vector2.zero : (Vector2)Target.transform.lossyScale;
        MaskSize = from + (to - from) * t;
    }
}

public class CircleGuideCtrl : GuideCtrl { }

public class RectGuideCtrl : GuideCtrl { }
