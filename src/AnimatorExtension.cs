/*
 * Animator helpers on the current state of a layer: whether it is a given state, whether it (or a
 * given state) has played to its end, its normalized time, and jumping to a normalized time.
 */
using UnityEngine;

public static class AnimatorExtension
{
    public static bool IsName(this Animator self, string name, int layer = 0)
    {
        return self.GetCurrentAnimatorStateInfo(layer).IsName(name);
    }

    public static bool IsEndState(this Animator self, int layer = 0)
    {
        return self.GetCurrentAnimatorStateInfo(layer).normalizedTime >= 1f;
    }

    public static bool IsEndAnimation(this Animator self, string name, int layer = 0)
    {
        var info = self.GetCurrentAnimatorStateInfo(layer);
        return info.IsName(name) && info.normalizedTime >= 1f;
    }

    public static float NormalizeTime(this Animator self, int layer = 0)
    {
        return self.GetCurrentAnimatorStateInfo(layer).normalizedTime;
    }

    /// <summary>
    /// 0 while the layer is in another state.
    /// </summary>
    public static float NormalizeTime(this Animator self, string name, int layer = 0)
    {
        var info = self.GetCurrentAnimatorStateInfo(layer);
        return info.IsName(name) ? info.normalizedTime : 0f;
    }

    public static void SetNormalizeTime(this Animator self, float normalizedTime, int layer = 0)
    {
        self.Play(self.GetCurrentAnimatorStateInfo(layer).fullPathHash, layer, normalizedTime);
    }
}
