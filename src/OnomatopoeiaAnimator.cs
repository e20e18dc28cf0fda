/*
 * Animates a sprite's transform each time it is enabled: an optional scale pop run as a coroutine,
 * plus shake and bob position offsets computed every frame in Update. OnEnable captures the
 * current local position and scale as the base and resets the shared _elapsed clock. Update and
 * PopRoutine both build on that base, and OnDisable writes it back so the next enable starts from
 * the same pose. Shake and bob offsets add together, while the pop only touches scale, so all
 * three can run at once.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 擬音メッセージ（SpriteRenderer）を動かす演出
/// Pop（小さい状態から少し大きくなって元の大きさに止まる）
/// Shake（小さく揺れる）
/// Bob（上下にゆっくり揺れる）
/// 複数を同時に有効にできる
///
/// シナリオのステップ等で、対象オブジェクトに SetActive(true) されたタイミングで
/// 指定の動きが自動開始する（OnEnableを使用）。必要に合わせてInspectorで値を調整すると良し。
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class OnomatopoeiaAnimator : MonoBehaviour
{
    [Header("Pop（小さい → 大きい）")]
    public bool usePop = true;
    [Tooltip("開始時のスケール倍率（元のscaleに対して）")]
    public float popStartScale = 0.2f;
    [Tooltip("一瞬オーバーシュートする倍率（1.0でオーバーシュート無し）")]
    public float popOvershoot = 1.2f;
    [Tooltip("Popにかかる時間（秒）")]
    public float popDuration = 0.25f;

    [Header("Shake（揺れ）")]
    public bool useShake;
    [Tooltip("揺れの強さ（ワールド単位の振幅）")]
    public float shakeAmplitude = 0.05f;
    [Tooltip("揺れの速さ")]
    public float shakeFrequency = 25f;
    [Tooltip("時間とともに減衰するか")]
    public bool shakeDamping = true;
    [Tooltip("Shakeを続ける時間（秒）。0以下なら有効中ずっと")]
    public float shakeDuration = 0.5f;

    [Header("Bob（やさしく上下）")]
    public bool useBob;
    [Tooltip("上下の振幅（ワールド単位）")]
    public float bobAmplitude = 0.1f;
    [Tooltip("1往復にかける時間（秒）")]
    public float bobPeriod = 1f;

    Vector3 _baseLocalPos;   // 元の位置（位置をずらさずにオフセットを足すため）
    Vector3 _baseLocalScale; // 元のスケール（ポップの倍率計算に使う）

    /// <summary>
    /// Seconds since the last enable, scaled by timeScale; it drives both the shake fade-out and
    /// the bob phase.
    /// </summary>
    float _elapsed;
    /// <summary>
    /// Held so that a re-enable or a disable can stop a pop that is still in progress.
    /// </summary>
    Coroutine _popRoutine;

    void OnEnable()
    {
        // SetActive(true)のたびにリセット（ポップ有効じゃないときも初期値に戻す）
        _baseLocalPos = transform.localPosition;
        _baseLocalScale = transform.localScale;
        _elapsed = 0f;

        if (usePop)
        {
            // OnDisable normally clears this handle already, so this stop only matters if a handle
            // is still set.
            if (_popRoutine != null) StopCoroutine(_popRoutine);
            _popRoutine = StartCoroutine(PopRoutine());
        }
    }

    void OnDisable()
    {
        if (_popRoutine != null)
        {
            StopCoroutine(_popRoutine);
            _popRoutine = null;
        }
        // 状態を残さない（次回有効化時に初期値から始まるように）
        transform.localPosition = _baseLocalPos;
        transform.localScale = _baseLocalScale;
    }

    void Update()
    {
        _elapsed += Time.deltaTime;           // timeScaleの影響を受ける

        Vector3 offset = Vector3.zero;

        // Shake（軸ごとにPerlinノイズでオフセットを算出）
        if (useShake &&
            (shakeDuration <= 0f || _elapsed < shakeDuration))
        {
            // Full strength unless damping applies; with shakeDuration 0.5 and _elapsed 0.25 the
            // amplitude is 1 - 0.5 = 0.5, reaching 0 when the shake ends.
            float amp = 1f;
            if (shakeDamping && shakeDuration > 0f)
                amp = Mathf.Clamp01(1f - _elapsed / shakeDuration);

            // PerlinNoise returns roughly 0..1, so subtracting 0.5 and doubling gives about -1..1;
            // sampling along different axes gives x and y separate noise streams.
            float nx = (Mathf.PerlinNoise(_elapsed * shakeFrequency, 0f) - 0.5f) * 2f;
            float ny = (Mathf.PerlinNoise(0f, _elapsed * shakeFrequency) - 0.5f) * 2f;

            offset.x += nx * shakeAmplitude * amp;
            offset.y += ny * shakeAmplitude * amp;
        }

        // Bob
        if (useBob && bobPeriod > 0f)
        {
            // The period check above avoids dividing by zero; with bobPeriod 1 the offset peaks at
            // +bobAmplitude after 0.25 s and is back at zero at 0.5 s.
            float t = (_elapsed / bobPeriod) * Mathf.PI * 2f;
            offset.y += Mathf.Sin(t) * bobAmplitude;
        }

        // Position is rebuilt from the base every frame, so offsets never accumulate, and any
        // other change to localPosition while enabled is overwritten.
        transform.localPosition = _baseLocalPos + offset;
    }

    IEnumerator PopRoutine()
    {
        // The floor keeps the division below from being by zero when popDuration is 0 or negative.
        float dur = Mathf.Max(popDuration, 0.0001f);
        float t = 0f;

        while (t < dur)
        {
            t += Time.deltaTime;
            float p = Mathf.Clamp01(t / dur);

            // p: 0〜0.7 で overshoot まで膨らませる ⇒ 0.7〜1.0 で元の大きさに戻る
            float scaleMul;
            // With popStartScale 0.2 and popOvershoot 1.2, p = 0.35 gives q = 0.5, eased to 0.875,
            // so the multiplier is 0.2 + 0.875 * 1.0 = 1.075.
            if (p < 0.7f)
            {
                float q = p / 0.7f;
                q = 1f - Mathf.Pow(1f - q, 3f);                // EaseOutCubic
                scaleMul = Mathf.Lerp(popStartScale, popOvershoot, q);
            }
            else
            {
                // At p = 0.7 this starts at q = 0 (still at the overshoot) and reaches 1 at p = 1,
                // landing on the base scale.
                float q = (p - 0.7f) / 0.3f;
                q = 1f - Mathf.Pow(1f - q, 2f);                // EaseOutQuad
                scaleMul = Mathf.Lerp(popOvershoot, 1f, q);
            }

            transform.localScale = _baseLocalScale * scaleMul;
            yield return null;
        }

        // Ends on the base scale and clears the handle, so OnEnable and OnDisable see no running
        // pop.
        transform.localScale = _baseLocalScale;
        _popRoutine = null;
    }
}
