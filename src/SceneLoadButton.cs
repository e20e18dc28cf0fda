using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 指定したシーンへ飛ぶボタンに付けるコンポーネント
///
/// Button の OnClick に  SceneLoadButton.LoadScene  を登録し、
/// Inspector の欄に飛び先のシーン名を入れる。
/// 例:
///   OnClick → +
///     Object : この SceneLoadButton を入れたオブジェクト
///     Function: SceneLoadButton.LoadScene  → シーン名「Title」
/// </summary>
public class SceneLoadButton : MonoBehaviour
{
    /// <summary>
    /// 指定したシーンを読み込む
    /// </summary>
    /// <param name="sceneName">飛び先のシーン名（Build Settings にも必ず登録しておく）</param>
    public void LoadScene(string sceneName)
    {
        // An empty name only logs a warning.
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogWarning("[SceneLoadButton] シーン名が未指定です");
            return;
        }

        // Asynchronous: the current scene keeps running until the new one has loaded.
        SceneManager.LoadSceneAsync(sceneName);
    }
}
