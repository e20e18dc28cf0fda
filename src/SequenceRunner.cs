/*
 * Plays a list of steps in a coroutine: each step runs its actions, then waits for an optional
 * conversation to finish, then waits an optional scaled delay. SequenceManager's playing flag is
 * set for the run and blocks new starts while set. Stop ends the coroutine, clears the flag and
 * stops any conversation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class SequenceRunner : RunnerBase, IPointerClickHandler
{
    [Header("Auto Play")]
    [SerializeField] private bool playOnStart = false;

    [Tooltip("再生するステップ一覧")]
    public List<SequenceStep> steps = new List<SequenceStep>();

    private Coroutine _coroutine;

    private void Start()
    {
        if (playOnStart) StartSequence();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Any pointer button starts the sequence.
        StartSequence();
    }

    public void Play() => StartSequence();

    public void Stop()
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }
        if (SequenceManager.Instance != null)
            SequenceManager.Instance.SetPlaying(false);
        if (ConversationPlayer.Instance != null)
            ConversationPlayer.Instance.Stop();
    }

    private void StartSequence()
    {
        if (SequenceManager.Instance != null && SequenceManager.Instance.IsPlaying) return;
        if (_coroutine != null) StopCoroutine(_coroutine);
        _coroutine = StartCoroutine(PlaySequence());
        // StartCoroutine runs the body up to its first yield at once, so the playing flag and the
        // first step's actions are already applied when Executed fires.
        RaiseExecuted();
    }

    private IEnumerator PlaySequence()
    {
        var context = GameContext.Instance;
        if (context == null)
        {
            Debug.LogError("[SequenceRunner] GameContext が見つかりません");
            yield break;
        }

        var seqManager = SequenceManager.Instance;
        if (seqManager == null)
        {
            Debug.LogError("[SequenceRunner] SequenceManager が見つかりません");
            yield break;
        }

        seqManager.SetPlaying(true);

        foreach (var step in steps)
        {
            foreach (var action in step.actions)
            {
                if (action == null) continue;
                action.Execute(context);
            }

            if (step.conversation != null)
            {
                var player = ConversationPlayer.Instance;
                if (player != null)
                {
                    bool finished = false;
                    // The local flag is captured per step, so WaitUntil resumes only after this
                    // conversation's finish callback runs.
                    player.Play(step.conversation, () => { finished = true; });
                    yield return new WaitUntil(() => finished);
                }
                else
                {
                    Debug.LogWarning("[SequenceRunner] ConversationPlayer が見つかりません");
                }
            }

            if (step.waitDuration > 0f)
            {
                float scaled = seqManager.ApplySpeed(step.waitDuration);
                // WaitForSeconds counts scaled time, so Time.timeScale also affects the wait.
                yield return new WaitForSeconds(scaled);
            }
        }

        seqManager.SetPlaying(false);
        _coroutine = null;
    }
}
