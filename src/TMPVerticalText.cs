/*
 * Lays out a TextMeshPro string vertically by moving each character's quad after TextMeshPro has
 * built its normal mesh. Refresh splits the stored text on newlines into columns and hands
 * TextMeshPro the text without the newlines. For each character it records the column, the index
 * within that column and the column's length. It then moves every visible character's four
 * vertices to a grid position, rotates dash and bracket glyphs 90° about their new centre,
 * optionally nudges punctuation, and pushes the edited vertices back. The text property and
 * SetText both go through Refresh, and OnEnable calls it only in play mode.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

/// <summary>
/// TextMeshPro の文字列を、1文字ずつ回しながら縦書きに並べるコンポーネント。
///
/// 使い方：TextMeshPro（3D）と同じオブジェクトにアタッチするだけ。テキストは
/// インスペクター上で編集するか、SetText()／text プロパティで変更する。
/// </summary>
[RequireComponent(typeof(TMP_Text))]
[ExecuteAlways]
public class TMPVerticalText : MonoBehaviour
{
    [TextArea(3, 10)]
    [SerializeField] private string m_Text = "縦書きの\nサンプル～！";

    [Header("レイアウト（fontSize に対する倍率）")]
    [Tooltip("文字送り（縦方向の間隔）")]
    [SerializeField] private float m_CharSpacing = 1f;
    [Tooltip("行送り（列＝横方向の間隔）")]
    [SerializeField] private float m_LineSpacing = 1f;

    [Header("オプション")]
    [Tooltip("右の列から左へ流す（一般的な縦書き）")]
    [SerializeField] private bool m_RightToLeft = true;
    [Tooltip("各列を縦方向に中央揃え（OFFで上揃え）")]
    [SerializeField] private bool m_CenterEachColumn = true;
    [Tooltip("句読点（、。，．）を右上に寄せる")]
    [SerializeField] private bool m_AdjustPunctuation = true;

    /// <summary>
    /// Filled lazily by CacheTMP, which every entry point calls first.
    /// </summary>
    private TMP_Text m_TMP;

    // 回転させる文字（横線系・括弧系のみ。感嘆符やドットなどは回しません）
    //   長音・ダッシュ系 : ー 〜 ~ ｜ | … ‥ ＝ = ― − – — － -
    //   括弧系（全角＋半角）: （ ） ( ) 「 」 『 』 ｛ ｝ { } 〔 〕 ［ ］ [ ] 【 】 〈 〉 《 》 ＜ ＞ < > ≪ ≫ ｟ ｠
    private static readonly HashSet<char> s_Rotate = new HashSet<char>(
        "ー〜～~｜|…‥＝=―−–—－-" +
        "（）()「」『』｛｝{}" + "〔〕［］[]" + "【】〈〉《》" + "＜＞<>" + "≪≫｟｠");
    //   句読点（、。，．）— m_AdjustPunctuation 用
    private static readonly HashSet<char> s_Punctuation = new HashSet<char>("、。，．");

    // 1文字ごとの配置情報（列・行・その列の長さ）
    private struct CellInfo
    {
        /// <summary>
        /// col is the source line index, which becomes the column; row is the position inside that
        /// line; length is that line's character count.
        /// </summary>
        public int col;
        public int row;
        public int length;
    }

    public string text
    {
        get { return m_Text; }
        set { m_Text = value; Refresh(); }
    }

    public void SetText(string value)
    {
        text = value;
    }

    private void Awake()
    {
        CacheTMP();
    }

    private void OnEnable()
    {
        CacheTMP();
        // Outside play mode, enabling does not lay the text out; setting the text or using the
        // Refresh context menu does.
        if (Application.isPlaying) Refresh();
    }

    private void CacheTMP()
    {
        if (m_TMP == null) m_TMP = GetComponent<TMP_Text>();
    }

    [ContextMenu("Refresh")]
    public void Refresh()
    {
        CacheTMP();
        if (m_TMP == null) return;

        // Rich text is turned off so that no tags are consumed, keeping TextMeshPro's character
        // indexes aligned one-to-one with cellInfo; overflow mode keeps characters from being
        // truncated.
        m_TMP.richText = false;
        m_TMP.overflowMode = TextOverflowModes.Overflow;

        if (string.IsNullOrEmpty(m_Text))
        {
            m_TMP.SetText(string.Empty);
            m_TMP.ForceMeshUpdate();
            return;
        }

        // 改行ごとに文字を分解して、改行を除いたテキストを組み立てながら配置情報を作る
        string raw = m_Text.Replace("\r\n", "\n").Replace("\r", "\n");
        string[] lines = raw.Split('\n');

        var cellInfo = new List<CellInfo>(raw.Length);
        var newText = new StringBuilder(raw.Length);

        // Newline characters are never appended, so the lines ab and cd become abcd with cells
        // (0,0), (0,1), (1,0) and (1,1), each with length 2.
        for (int li = 0; li < lines.Length; li++)
        {
            string line = lines[li];
            for (int ci = 0; ci < line.Length; ci++)
            {
                newText.Append(line[ci]);
                cellInfo.Add(new CellInfo { col = li, row = ci, length = line.Length });
            }
        }

        m_TMP.SetText(newText.ToString());
        m_TMP.ForceMeshUpdate();

        var info = m_TMP.textInfo;
        if (info == null || info.characterCount == 0) return;

        // Spacing is a multiple of fontSize; with fontSize 10 and both factors at 1, characters
        // sit 10 units apart vertically and columns sit 10 units apart horizontally.
        float fs = m_TMP.fontSize;
        float charStep = fs * m_CharSpacing;
        float lineStep = fs * m_LineSpacing;

        // 列全体を横方向の中央に置くための半幅
        float halfWidth = (lines.Length - 1) * 0.5f * lineStep;

        // 最長の列の長さ（上揃え時の基準）
        int maxLength = 0;
        for (int li = 0; li < lines.Length; li++)
            maxLength = Mathf.Max(maxLength, lines[li].Length);
        // A longest column of 4 with charStep 10 gives halfHeight 15, so top-aligned rows sit at y
        // = 15, 5, -5 and -15, centring the block on the origin.
        float halfHeight = (maxLength - 1) * 0.5f * charStep;

        // Taking the smaller count keeps both lists from being read past their end if TextMeshPro
        // reports a different character count.
        int count = Mathf.Min(info.characterCount, cellInfo.Count);

        for (int i = 0; i < count; i++)
        {
            TMP_CharacterInfo ci = info.characterInfo[i];
            if (!ci.isVisible) continue;   // 見えない文字（空白など）は飛ばす

            // Right to left with three columns and lineStep 10, halfWidth is 10, so column 0 sits
            // at x = 10, column 1 at 0 and column 2 at -10.
            CellInfo cell = cellInfo[i];

            // 横：右から左（true）／左から右（false）に列を並べる
            float hx = m_RightToLeft ? halfWidth - cell.col * lineStep : -halfWidth + cell.col * lineStep;

            // 縦：上から。CenterEachColumn なら各列を中央揃え、OFFなら最長の列に合わせて上揃え
            float hy;
            // Centred columns ignore the other columns: a column of length 2 with charStep 10 puts
            // its rows at y = 5 and -5.
            if (m_CenterEachColumn)
                hy = (cell.length - 1) * 0.5f * charStep - cell.row * charStep;
            else
                hy = halfHeight - cell.row * charStep;

            // 句読点を右上に寄せる
            if (m_AdjustPunctuation && s_Punctuation.Contains(ci.character))
            {
                // With fontSize 10 and m_CharSpacing 1 the shift is 2.8 units up and 2.8 units
                // right, so it scales with character spacing.
                hx += charStep * 0.28f;
                hy += charStep * 0.28f;
            }

            int materialIndex = ci.materialReferenceIndex;
            int vertexIndex = ci.vertexIndex;
            Vector3[] vertices = info.meshInfo[materialIndex].vertices;

            // 文字の中心を目標位置へ移す
            Vector3 charCenter = (vertices[vertexIndex] + vertices[vertexIndex + 2]) * 0.5f;
            // Vertices 0 and 2 are opposite corners of the quad, so their midpoint is the glyph
            // centre, and adding the same offset to all four corners keeps the glyph's shape.
            Vector3 offset = new Vector3(hx - charCenter.x, hy - charCenter.y, 0f);

            vertices[vertexIndex] += offset;
            vertices[vertexIndex + 1] += offset;
            vertices[vertexIndex + 2] += offset;
            vertices[vertexIndex + 3] += offset;

            // 回転対象の文字だけ、文字の中心を軸に90°回す
            if (s_Rotate.Contains(ci.character))
            {
                // (dx, dy) becomes (dy, -dx), a 90° clockwise turn about (hx, hy): a corner 1 unit
                // right of the centre moves to 1 unit below it.
                for (int k = 0; k < 4; k++)
                {
                    Vector3 p = vertices[vertexIndex + k];
                    float dx = p.x - hx;
                    float dy = p.y - hy;
                    vertices[vertexIndex + k] = new Vector3(hx + dy, hy - dx, p.z);
                }
            }
        }

        // 反映（変更した頂点をメッシュに戻す）
        m_TMP.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices);
    }
}
