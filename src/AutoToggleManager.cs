/*
 * Keeps a scene-wide registry of inspector-assigned toggles keyed by string id and turns every
 * toggle change into one OnAutoChanged(id, isOn) event. Awake builds the lookup and attaches the
 * listeners, so queries and events work only after it has run. IsOn, SetOn, GetToggle and
 * TurnAllOff all read that lookup rather than the raw list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AutoToggleManager : MonoBehaviour
{
    public static AutoToggleManager Instance { get; private set; }

    [Serializable]
    public class Entry
    {
        public string id;
        public Toggle toggle;
    }

    [SerializeField] private List<Entry> entries = new List<Entry>();

    // id からエントリを引くための内部辞書
    private readonly Dictionary<string, Entry> _map = new Dictionary<string, Entry>();

    // トグルの状態が変わったときに id と新しい状態を通知する
    public event Action<string, bool> OnAutoChanged;

    void Awake()
    {
        // 重複時は自身を破棄する
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        foreach (var entry in entries)
        {
            // Entries with an empty id or no toggle are left out of the lookup, and for a repeated
            // id the first entry wins and later ones get no listener.
            if (string.IsNullOrEmpty(entry.id) || entry.toggle == null) continue;
            if (_map.ContainsKey(entry.id))
            {
                Debug.LogWarning("[AutoToggleManager] id '" + entry.id + "' が重複しています");
                continue;
            }
            _map[entry.id] = entry;

            var capturedId = entry.id;
            entry.toggle.onValueChanged.AddListener(on => OnAutoChanged?.Invoke(capturedId, on));
        }
    }

    public bool IsOn(string id)
    {
        // An id that was never registered reads as off; a null id is rejected by the dictionary
        // with an exception.
        return _map.TryGetValue(id, out var e) && e.toggle != null && e.toggle.isOn;
    }

    public void SetOn(string id, bool on)
    {
        if (_map.TryGetValue(id, out var e) && e.toggle != null && e.toggle.isOn != on)
            e.toggle.isOn = on; // isOn への代入は OnValueChanged を発火させる
    }

    public Toggle GetToggle(string id) => _map.TryGetValue(id, out var e) ? e.toggle : null;

    public void TurnAllOff()
    {
        foreach (var entry in _map.Values)
        {
            if (entry.toggle != null && entry.toggle.isOn)
                entry.toggle.isOn = false; // isOn = false をセットするとハンドラーが呼ばれてイベントが出る
        }
    }
}
