/*
 * Fades a full-screen Image's alpha in a coroutine according to mode. It runs onCovered once the
 * image is fully opaque and onComplete when the whole sequence ends. Cover makes the image block
 * raycasts before fading up. Uncover fades down, then stops raycasts and deactivates the image's
 * GameObject. The action must therefore sit on a separate, active object, or deactivating the
 * image would stop its own coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 画面全体に重ねる白いフェードの Image を操作する GameAction。
/// 4つの使い方を mode で切り替える:
///  - FadeInOut : 覆う→待って晴らす（画像差し替え用）
///  - FadeIn    : 覆うだけ（覆いきった時点で onCovered を実行）
///  - FadeOut   : 晴らすだけ
///  - Flash     : 覆う→短くピークで止める。flashCount 回繰り返す
///決定時にフェーズを進めず、対象の白画像だけを操作する（下の画像はゲーム進行不変）。
/// </summary>
public class FadeAction : GameActionBase
{
    public enum FadeMode
    {
        FadeIn,
        FadeOut,
        FadeInOut,
        Flash,
    }

    [Tooltip("FadeIn=覆う / FadeOut=晴らす / FadeInOut=覆って晴らす")]
    public FadeMode mode = FadeMode.FadeInOut;
    [Tooltip("操作する画面いっぱいの白 Image")]
    public Image target;
    [Tooltip("片道のフェードにかける時間（秒）")]
    public float duration = 0.5f;
    [Tooltip("FadeInOut で覆いきってから晴らすまでの待ち時間（秒）")]
    public float holdDuration = 0f;
    [Tooltip("ゲーム全体の速度（GameSpeed）に連動させる")]
    public bool useGameSpeed = true;
    [Tooltip("全体の完了時に実行するアクション")]
    public List<GameActionBase> onComplete = new List<GameActionBase>();
    [Tooltip("Flash モードでの点滅回数")]
    public int flashCount = 2;
    [Tooltip("Flash モードで、ピーク（覆い切った状態）で止める時間（秒）")]
    public float flashPeakHold = 0.05f;
    [Tooltip("Flash モードで、1回ごとの間に挟む間隔（秒）")]
    public float flashInterval = 0.15f;

    private Coroutine _routine;

    public override void Execute(GameContext context)
    {
        if (target == null)
        {
            Debug.LogWarning("[FadeAction] target（Image）が未設定です");
            return;
        }
        if (!isActiveAndEnabled)
        {
            Debug.LogWarning("[FadeAction] このアクションが非アクティブな GameObject に付いているため実行できません。常にアクティブなオブジェクトに付けてください（操作する白Imageとは別オブジェクト推奨）。");
            return;
        }
        // A new Execute cancels the old run mid-fade, so any hooks it had not reached yet never
        // fire, and the new fade starts from its own from-value.
        if (_routine != null) StopCoroutine(_routine);
        _routine = StartCoroutine(Run(context));
    }

    private IEnumerator Run(GameContext context)
    {
        target.gameObject.SetActive(true);
        switch (mode)
        {
            case FadeMode.FadeIn:
                yield return Cover();
                RunActions(onCovered, context);
                break;
            case FadeMode.FadeOut:
                yield return Uncover();
                break;
            case FadeMode.FadeInOut:
                yield return Cover();
                RunActions(onCovered, context);
                if (holdDuration > 0f)
                    yield return new WaitForSeconds(ApplySpeed(holdDuration));
                yield return Uncover();
                break;
            case FadeMode.Flash:
                // At least one flash runs even if flashCount is zero or negative. The interval is
                // skipped after the last flash, so flashCount 2 gives cover, hold, uncover,
                // interval, cover, hold, uncover.
                for (int i = 0; i < Mathf.Max(1, flashCount); i++)
                {
                    target.gameObject.SetActive(true);
                    yield return Cover();
                    if (flashPeakHold > 0f)
                        yield return new WaitForSeconds(ApplySpeed(flashPeakHold));
                    yield return Uncover();
                    if (flashInterval > 0f && i < flashCount - 1)
                        yield return new WaitForSeconds(ApplySpeed(flashInterval));
                }
                break;
        }
        // Cleared before the hooks so a hook that calls Execute again starts a fresh run without
        // stopping this finishing one.
        _routine = null;
        RunActions(onComplete, context);
    }

    [Tooltip("覆いきった瞬間に実行するアクション（裏で画像差し替えなどをする用）。FadeIn / FadeInOut で有効")]
    public List<GameActionBase> onCovered = new List<GameActionBase>();

    private IEnumerator Cover()
    {
        target.raycastTarget = true;
        yield return Fade(0f, 1f);
    }

    private IEnumerator Uncover()
    {
        yield return Fade(1f, 0f);
        target.raycastTarget = false;
        target.gameObject.SetActive(false);
    }

    private IEnumerator Fade(float from, float to)
    {
        // Floored at 0.0001 s so t / dur never divides by zero.
        float dur = Mathf.Max(ApplySpeed(duration), 0.0001f);
        float t = 0f;
        SetAlpha(from);
        // Alpha follows elapsed frame time: duration 0.5 with frames of about 0.0167 s reaches
        // roughly 0.33 after 10 frames, and the final SetAlpha snaps exactly to the target.
        while (t < dur)
        {
            t += Time.deltaTime;
            SetAlpha(Mathf.Lerp(from, to, t / dur));
            yield return null;
        }
        SetAlpha(to);
    }

    private float ApplySpeed(float seconds)
    {
        if (!useGameSpeed) return seconds;
        return GameSpeed.Apply(seconds);
    }

    private void SetAlpha(float a)
    {
        var c = target.color;
        // Only alpha changes, clamped to 0..1; the image's other colour channels are kept.
        c.a = Mathf.Clamp01(a);
        target.color = c;
    }

    private void RunActions(List<GameActionBase> actions, GameContext context)
    {
        if (actions == null) return;
        foreach (var act in actions)
        {
            if (act != null) act.Execute(context);
        }
    }
}
