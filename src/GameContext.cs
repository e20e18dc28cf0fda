/*
 * Singleton holding shared game state: scene objects looked up by objectId, numeric statuses
 * clamped to 0–100, and a set of GameFlag assets whose additions and removals are announced
 * through OnFlagChanged. Runners and actions receive this object to read and change that state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ゲームの状態と処理を一元管理するシングルトン
public class GameContext : MonoBehaviour
{
    public static GameContext Instance { get; private set; }

    // 現在のシーンID（呼び出し元がシーン遷移時に更新する）
    public string CurrentSceneId { get; set; }

    // シーン上のGameObjectControllerをobjectIdで引けるように辞書登録する
    public Dictionary<string, GameObjectController> Objects { get; private set; } = new Dictionary<string, GameObjectController>();

    // StatusIdごとの現在値を管理する辞書
    public Dictionary<string, float> StatusValues { get; private set; } = new Dictionary<string, float>();
    public HashSet<GameFlag> Flags { get; private set; } = new HashSet<GameFlag>();

    // フラグの追加・削除時に通知するイベント
    public event Action<GameFlag> OnFlagChanged;

    private void Awake()
    {
        // Only the first instance is kept; later ones destroy their own GameObject.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        // Runs in Start, so the lookup is empty during any Awake; the default search skips
        // inactive objects, so controllers hidden at that point are not registered.
        var controllers = FindObjectsByType<GameObjectController>(FindObjectsSortMode.None);
        foreach (var ctrl in controllers)
        {
            if (string.IsNullOrEmpty(ctrl.objectId))
            {
                Debug.LogWarning($"[GameContext] objectIdが未設定のGameObjectControllerがあります: {ctrl.name}");
                continue;
            }
            // A repeated objectId overwrites the earlier controller.
            Objects[ctrl.objectId] = ctrl;
        }
    }

    // objectIdからGameObjectControllerを取得する
    public GameObjectController GetObject(string objectId)
    {
        // An unknown id logs a warning and returns null; a null id is rejected by the dictionary
        // with an exception.
        Objects.TryGetValue(objectId, out var ctrl);
        if (ctrl == null)
            Debug.LogWarning($"[GameContext] objectId '{objectId}' が見つかりません");
        return ctrl;
    }

    // statusIdを登録する（未登録なら初期値を設定）
    public void RegisterStatus(string statusId, float initialValue = 100f)
    {
        // The initial value is not clamped, so a value outside 0–100 stays until the next
        // ChangeStatus.
        if (!StatusValues.ContainsKey(statusId))
            StatusValues[statusId] = initialValue;
    }

    // statusIdの値を変化量分だけ変更する（0〜100にクランプ）
    public void ChangeStatus(string statusId, float delta)
    {
        if (!StatusValues.ContainsKey(statusId))
        {
            Debug.LogWarning($"[GameContext] statusId '{statusId}' が未登録です。RegisterStatusを先に呼んでください");
            return;
        }
        // Example: 95 plus 10 becomes 100, and 5 minus 20 becomes 0.
        StatusValues[statusId] = Mathf.Clamp(StatusValues[statusId] + delta, 0f, 100f);
    }

    /// <summary>フラグを設定する（すでに設定済みの場合は何もしない）</summary>
    public void SetFlag(GameFlag flag)
    {
        if (flag == null) return;
        // HashSet.Add and Remove report whether membership changed, so the event fires only on a
        // real change.
        if (Flags.Add(flag))
        {
            Debug.Log($"[GameContext] Flag Set: {flag.name}");
            OnFlagChanged?.Invoke(flag);
        }
    }

    /// <summary>フラグを解除する（設定されていない場合は何もしない）</summary>
    public void UnsetFlag(GameFlag flag)
    {
        if (flag == null) return;
        if (Flags.Remove(flag))
        {
            Debug.Log($"[GameContext] Flag Unset: {flag.name}");
            OnFlagChanged?.Invoke(flag);
        }
    }

    // フラグが設定されているかを確認する
    public bool HasFlag(GameFlag flag) => flag != null && Flags.Contains(flag);

    // フラグの状態を反転する
    public void ToggleFlag(GameFlag flag)
    {
        if (flag == null) return;
        // Goes through SetFlag and UnsetFlag so a toggle also raises OnFlagChanged.
        if (HasFlag(flag)) UnsetFlag(flag);
        else               SetFlag(flag);
    }
}
