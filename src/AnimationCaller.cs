/*
 * Static wrappers around the legacy Animation component for playing, reverse playing,
 * cross-fading, pausing and querying clips by name. Each operation has an Animation overload that
 * holds the logic. A matching GameObject overload fetches the component with GetTemp<Animation>()
 * and forwards to it. The reverse variants start at the clip's end with a negative speed and call
 * the forward versions. Many Animation overloads return quietly, or return 0 or null, when the
 * component or the named clip is absent.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AnimationCaller
/// </summary>
public class AnimationCaller : MonoBehaviour
{
    /// <summary>アニメーションの再生</summary>
    /// <param name="animation">再生したいアニメーション</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="speed">再生速度(1fがデフォルト)</param>
    /// <param name="checkexists">既に再生中のクリップを再度再生したいかどうか</param>
    /// <param name="time">再生を開始する時間</param>
    public static void Play(Animation animation, string clip, float speed, bool checkexists, float time)
    {
        // A name not on the component yields a null state, so unknown clips are ignored.
        if (animation == null || clip == null || animation[clip] == null)
        {
            return;
        }
        // With checkexists true, a clip that is already playing is left untouched, so its time and
        // speed are not changed.
        if (checkexists && animation.IsPlaying(clip))
            return;
        // These are written to the clip's own state before playing, so Play starts from time at
        // that speed.
        animation[clip].time = time;
        animation[clip].speed = speed;

        // The call reaches here while the clip is playing only when checkexists is false. PlayNow
        // starts the duplicate at once instead of waiting for the current playback to end.
        if (animation.IsPlaying(clip))
        {
            // PlayQueued returns a duplicate state separate from animation[clip], so the speed and
            // time are set on the returned state.
            AnimationState queued = animation.PlayQueued(clip, QueueMode.PlayNow);
            queued.speed = speed;
            queued.time = time;
        }
        else
        {
            // Play uses its default mode, which stops other clips on the same layer; the time and
            // speed set above apply.
            animation.Play(clip);
        }
    }

    /// <summary>アニメーションの再生</summary>
    /// <param name="gameobject">対象のゲームオブジェクト(アタッチされているアニメーションが対象)</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="speed">再生速度(1fがデフォルト)</param>
    /// <param name="checkexists">既に再生中のクリップを再度再生したいかどうか</param>
    /// <param name="time">再生を開始する時間</param>
    public static void Play(GameObject gameobject, string clip, float speed, bool checkexists, float time)
    {
        // Each GameObject overload resolves the component through GetTemp<Animation>() and passes
        // the result straight to the Animation overload.
        Play(gameobject.GetTemp<Animation>(), clip, speed, checkexists, time);
    }

    /// <summary>アニメーションの再生</summary>
    /// <param name="animation">再生したいアニメーション</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="speed">再生速度(1fがデフォルト)</param>
    /// <param name="time">再生を開始する時間</param>
    public static void Play(Animation animation, string clip, float speed = 1f, float time = 0f)
    {
        Play(animation, clip, speed, false, time);
    }

    /// <summary>アニメーションの再生</summary>
    /// <param name="gameobject">対象のゲームオブジェクト(アタッチされているアニメーションが対象)</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="speed">再生速度(1fがデフォルト)</param>
    /// <param name="time">再生を開始する時間</param>
    public static void Play(GameObject gameobject, string clip, float speed = 1f, float time = 0f)
    {
        Play(gameobject.GetTemp<Animation>(), clip, speed, time);
    }

    /// <summary>アニメーションの逆再生</summary>
    /// <param name="animation">再生したいアニメーション</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="speed">再生速度(1fがデフォルト)</param>
    /// <param name="time">再生を開始する時間</param>
    public static void ReversePlay(Animation animation, string clip, float speed = -1f, float time = 0f)
    {
        // A time of 0 means "from the end": for a 2-second clip, playback starts at 2 and runs
        // backward.
        if (time == 0f) time = animation[clip].length;
        // Positive speeds are negated, so a speed of 2 becomes -2; a speed of 0 stays 0 and the
        // clip does not move.
        if (speed > 0f) speed *= -1f;

        Play(animation, clip, speed, false, time);
    }

    /// <summary>アニメーションの逆再生</summary>
    /// <param name="gameobject">対象のゲームオブジェクト(アタッチされているアニメーションが対象)</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="speed">再生速度(1fがデフォルト)</param>
    /// <param name="time">再生を開始する時間</param>
    public static void ReversePlay(GameObject gameobject, string clip, float speed = -1f, float time = 0f)
    {
        ReversePlay(gameobject.GetTemp<Animation>(), clip, speed, time);
    }

    private static string getLastClip(Animation animation)
    {
        string aname = string.Empty;
        return aname;
    }


    /// <summary>アニメーションのクロスフェード再生</summary>
    /// <param name="animation">再生したいアニメーション</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="speed">再生速度(1fがデフォルト)</param>
    /// <param name="checkexists">既に再生中のクリップを再度再生したいかどうか</param>
    /// <param name="time">再生を開始する時間</param>
    public static void CrossFade(Animation animation, string clip, float speed, bool checkexists, float time)
    {
        if (animation == null || clip == null || animation[clip] == null)
        {
            return;
        }
        if (checkexists && animation.IsPlaying(clip))
            return;
        animation[clip].time = time;
        animation[clip].speed = speed;
        // Blend duration in seconds, used only when the clip is not already playing.
        float fadeLength = 0.3f;

        string aname = getLastClip(animation);

        if (!string.IsNullOrEmpty(aname) &&
                    animation[aname] != null &&
                    !animation.IsPlaying(aname) &&
                    DevelopPlayerSettings.instance != null)
        {

            if (animation[aname].time == 0)
            {
                animation[aname].time = animation[aname].length - Time.fixedDeltaTime;
            }
            animation.Play(aname);
        }

        if (animation.IsPlaying(clip))
        {
            if (checkexists) return;
            // A clip that is already playing restarts as a queued duplicate with zero fade; speed
            // and time go on that returned state.
            AnimationState queued = animation.CrossFadeQueued(clip, 0f, QueueMode.PlayNow);
            queued.speed = speed;
            queued.time = time;
        }
        else
        {
            // Blends from the current clips over 0.3 s. Speed is written to the clip's state again
            // after the call, and time was set above.
            animation.CrossFade(clip, fadeLength);
            animation[clip].speed = speed;
        }
    }

    /// <summary>アニメーションのクロスフェード再生</summary>
    /// <param name="gameobject">対象のゲームオブジェクト(アタッチされているアニメーションが対象)</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="speed">再生速度(1fがデフォルト)</param>
    /// <param name="checkexists">既に再生中のクリップを再度再生したいかどうか</param>
    /// <param name="time">再生を開始する時間</param>
    public static void CrossFade(GameObject gameobject, string clip, float speed, bool checkexists, float time)
    {
        CrossFade(gameobject.GetTemp<Animation>(), clip, speed, checkexists, time);
    }

    /// <summary>アニメーションのクロスフェード再生</summary>
    /// <param name="animation">再生したいアニメーション</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="speed">再生速度(1fがデフォルト)</param>
    /// <param name="time">再生を開始する時間</param>
    public static void CrossFade(Animation animation, string clip, float speed = 1f, float time = 0f)
    {
        CrossFade(animation, clip, speed, false, time);
    }

    /// <summary>アニメーションのクロスフェード再生</summary>
    /// <param name="gameobject">対象のゲームオブジェクト(アタッチされているアニメーションが対象)</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="speed">再生速度(1fがデフォルト)</param>
    /// <param name="time">再生を開始する時間</param>
    public static void CrossFade(GameObject gameobject, string clip, float speed = 1f, float time = 0f)
    {
        CrossFade(gameobject.GetTemp<Animation>(), clip, speed, time);
    }

    /// <summary>アニメーションのクロスフェード逆再生</summary>
    /// <param name="animation">再生したいアニメーション</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="speed">再生速度(1fがデフォルト)</param>
    /// <param name="time">再生を開始する時間</param>
    public static void ReverseCrossFade(Animation animation, string clip, float speed = -1f, float time = 0f)
    {
        // Same as ReversePlay: a default time of 0 becomes the clip length and a positive speed is
        // negated before the cross-fade.
        if (time == 0f) time = animation[clip].length;
        if (speed > 0f) speed *= -1f;

        CrossFade(animation, clip, speed, false, time);
    }

    /// <summary>アニメーションのクロスフェード逆再生</summary>
    /// <param name="gameobject">対象のゲームオブジェクト(アタッチされているアニメーションが対象)</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="speed">再生速度(1fがデフォルト)</param>
    /// <param name="time">再生を開始する時間</param>
    public static void ReverseCrossFade(GameObject gameobject, string clip, float speed = -1f, float time = 0f)
    {
        ReverseCrossFade(gameobject.GetTemp<Animation>(), clip, speed, time);
    }

    /// <summary>アニメーションのクリップ名配列取得</summary>
    /// <param name="animation">取得したい対象</param>
    public static string[] GetClipNames(Animation animation)
    {
        // Returns null rather than an empty array when there is no component or no clip, so
        // callers must check for null.
        if (animation == null || animation.GetClipCount() == 0)
        {
            return null;
        }

        List<string> clips = new List<string>();

        // Enumerating the component yields its AnimationStates. The names are then sorted with the
        // default string comparison, so their order does not follow the order the clips were
        // added.
        foreach (AnimationState state in animation)
        {
            clips.Add(state.name);
        }

        clips.Sort();

        return clips.ToArray();
    }

    /// <summary>アニメーションのクリップ名配列取得</summary>
    /// <param name="gameobject">取得したい対象(アタッチされているアニメーションが対象)</param>
    public static string[] GetClipNames(GameObject gameobject)
    {
        return GetClipNames(gameobject.GetTemp<Animation>());
    }

    /// <summary>アニメーションのモード変更</summary>
    /// <param name="animation">ModeChangeしたいアニメーション</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="mode">Modeの指定( WrapMode.Once(ループしない:Default) or WrapMode.Loop(ループする) )</param>
    public static void ChangeWrapMode(Animation animation, string clip, WrapMode mode = WrapMode.Once)
    {
        // Only the component is checked here; the named clip is expected to exist on it.
        if (animation == null)
        {
            return;
        }

        // For example, WrapMode.Loop makes the clip repeat until it is stopped.
        animation[clip].wrapMode = mode;
    }

    /// <summary>アニメーションのモード変更</summary>
    /// <param name="gameobject">再生したいアニメーション</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="mode">Modeの指定( WrapMode.Once(ループしない:Default) or WrapMode.Loop(ループする) )</param>
    public static void ChangeWrapMode(GameObject gameobject, string clip, WrapMode mode = WrapMode.Once)
    {
        ChangeWrapMode(gameobject.GetTemp<Animation>(), clip, mode);
    }

    /// <summary>停止</summary>
    public static void Stop(Animation animation)
    {
        if (animation == null)
        {
            return;
        }
        // Stops every clip on the component, not only one.
        animation.Stop();
    }

    /// <summary>停止</summary>
    /// <param name="gameobject">再生したいアニメーション</param>
    public static void Stop(GameObject gameobject)
    {
        Stop(gameobject.GetTemp<Animation>());
    }

    /// <summary>停止して、現在の時間を取得</summary>
    /// <param name="animation">再生したいアニメーション</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    public static float Pause(Animation animation, string clip)
    {
        if (animation == null || animation[clip] == null)
        {
            return 0f;
        }

        // On a looping clip, time keeps growing past the length; the modulo maps it back, so a
        // length of 2 and a time of 5.5 give 1.5.
        float time = animation[clip].time;

        if (time > animation[clip].length)
        {
            time = time % animation[clip].length;
        }

        // Stops all clips on the component. The returned time can be passed back as the time
        // argument of Play to resume.
        animation.Stop();

        return time;
    }

    /// <summary>停止して、現在の時間を取得</summary>
    /// <param name="gameobject">再生したいアニメーション</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    public static float Pause(GameObject gameobject, string clip)
    {
        return Pause(gameobject.GetTemp<Animation>(), clip);
    }

    /// <summary>再生中かどうか</summary>
    public static bool CheckPlaying(Animation animation, string clip)
    {
        return animation.IsPlaying(clip);
    }

    /// <summary>再生中かどうか</summary>
    public static bool CheckPlaying(GameObject gameobject, string clip)
    {
        return CheckPlaying(gameobject.GetTemp<Animation>(), clip);
    }

    /// <summary>長さを取得</summary>
    public static float GetLength(Animation animation, string clip)
    {
        if (animation == null || animation[clip] == null)
        {
            return 0f;
        }
        // Clip length in seconds at speed 1, independent of the speed currently set.
        return animation[clip].length;
    }

    /// <summary>長さを取得</summary>
    /// <param name="gameobject">再生したいアニメーション</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    public static float GetLength(GameObject gameobject, string clip)
    {
        return GetLength(gameobject.GetTemp<Animation>(), clip);
    }

    /// <summary>現在の時間を取得</summary>
    public static float GetTime(Animation animation, string clip)
    {
        if (animation == null || animation[clip] == null)
        {
            return 0f;
        }
        // Returns the raw state time, which can exceed the length on a looping clip; only Pause
        // wraps it.
        return animation[clip].time;
    }

    /// <summary>現在の時間を取得</summary>
    /// <param name="gameobject">再生したいアニメーション</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    public static float GetTime(GameObject gameobject, string clip)
    {
        return GetTime(gameobject.GetTemp<Animation>(), clip);
    }

    /// <summary>アニメーションイベントの登録</summary>
    /// <param name="animation">再生したいアニメーション</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="add_event">追加するアニメーションイベント</param>
    public static void AddEvent(Animation animation, string clip, AnimationEvent add_event)
    {
        if (animation == null || animation[clip] == null)
        {
            return;
        }

        // The event is added to the shared AnimationClip, so every component using that clip
        // receives it, and repeated calls add it again.
        animation[clip].clip.AddEvent(add_event);
    }

    /// <summary>アニメーションイベントの登録</summary>
    /// <param name="gameobject">再生したいアニメーション</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="add_event">追加するアニメーションイベント</param>
    public static void AddEvent(GameObject gameobject, string clip, AnimationEvent add_event)
    {
        AddEvent(gameobject.GetTemp<Animation>(), clip, add_event);
    }

    /// <summary>
    /// Only moves the playback position and does not start playing; a stopped clip stays stopped at
    /// that time.
    /// </summary>
    public static void OnePlay(Animation animation, string clip, float time)
    {
        if (animation == null || clip == null || animation[clip] == null)
        {
            return;
        }

        animation[clip].time = time;
    }

    /// <summary>アニメーションの再生</summary>
    /// <param name="gameobject">対象のゲームオブジェクト(アタッチされているアニメーションが対象)</param>
    /// <param name="clip">指名するアニメーションの名称</param>
    /// <param name="time">再生を開始する時間</param>
    public static void OnePlay(GameObject gameobject, string clip, float time)
    {
        OnePlay(gameobject.GetTemp<Animation>(), clip, time);
    }

}
