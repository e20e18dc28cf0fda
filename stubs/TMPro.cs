// Stand-in for TextMeshPro (TMPro): a text component without a renderer, written from the game's
// callers. ForceMeshUpdate lays the text out in one row, one quad (four vertices, 0 and 2 opposite
// corners) per visible character, fontSize wide; those vertices are what the scripts move.
using UnityEngine;

namespace TMPro
{
    public enum TextOverflowModes { Overflow, Ellipsis, Truncate }
    public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, All = 255 }

    public struct TMP_CharacterInfo
    {
        public char character;
        public bool isVisible;
        public int materialReferenceIndex;
        public int vertexIndex;
    }

    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { vertices = new Vector3[0] } };
    }

    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public float fontSize { get; set; } = 36f;
        public bool richText { get; set; } = true;
        public TextOverflowModes overflowMode { get; set; }
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();

        public void SetText(string sourceText) => text = sourceText ?? "";

        // 1行に左から並べ、見える文字ごとに四角形（左下・左上・右上・右下）を作る
        public void ForceMeshUpdate()
        {
            var chars = new TMP_CharacterInfo[text.Length];
            var vertices = new System.Collections.Generic.List<Vector3>();
            float half = fontSize * 0.5f;
            for (int i = 0; i < text.Length; i++)
            {
                bool visible = !char.IsWhiteSpace(text[i]);
                chars[i] = new TMP_CharacterInfo { character = text[i], isVisible = visible, vertexIndex = vertices.Count };
                if (!visible) continue;
                float x = i * fontSize;
                vertices.Add(new Vector3(x - half, -half, 0f));
                vertices.Add(new Vector3(x - half, half, 0f));
                vertices.Add(new Vector3(x + half, half, 0f));
                vertices.Add(new Vector3(x + half, -half, 0f));
            }
            textInfo.characterCount = text.Length;
            textInfo.characterInfo = chars;
            textInfo.meshInfo[0].vertices = vertices.ToArray();
        }

        // 描画はしないので、頂点はそのまま textInfo に残る
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }
    }
}
