/*
 * Wraps one scene object, found by GameContext through objectId, so actions can swap its sprite,
 * show or hide it, and change its animation speed.
 */
using UnityEngine;

// オブジェクトの表示・スプライト・アニメーションを制御する
public class GameObjectController : MonoBehaviour
{
    public string objectId;

    /// <summary>
    /// Holds only the id last passed to SetSprite; nothing checks it against the sprite.
    /// </summary>
    public string CurrentSpriteId { get; private set; }
    /// <summary>
    /// Reads the object's own active flag, so it can be true while a parent is inactive.
    /// </summary>
    public bool IsVisible => gameObject.activeSelf;

    private SpriteRenderer _spriteRenderer;
    private Animator _animator;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _animator = GetComponent<Animator>();
    }

    // スプライトを切り替える
    public void SetSprite(Sprite sprite, string spriteId)
    {
        _spriteRenderer.sprite = sprite;
        CurrentSpriteId = spriteId;
    }

    // 表示・非表示を切り替える
    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }

    // アニメーション再生速度を変更する
    public void SetAnimationSpeed(float speed)
    {
        if (_animator == null)
        {
            Debug.LogWarning($"[GameObjectController] '{objectId}' にAnimatorがありません");
            return;
        }
        _animator.speed = speed;
    }
}
