// Stand-in for TextMeshPro (TMPro.TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_FontAsset, TMP_TextInfo, TMP_TextUtilities): values kept, nothing drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles { Normal = 0x0, Bold = 0x1, UpperCase = 0x10 }
    public enum TextAlignmentOptions { Left = 0x201, Center = 0x202, Midline = 0x1002 }

    public class TMP_FontAsset : ScriptableObject { }

    // Concrete here (abstract in TextMeshPro) so that a field of this type can be given a blank one.
    public class TMP_Text : MaskableGraphic
    {
        protected string m_text = "";
        public virtual string text
        {
            get => m_text;
            set
            {
                if (m_text == value) return;
                m_text = value;
                UnityEngine.StandIn.Engine.RaiseTextShown(this, value);
            }
        }
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.Left;

        // Only the links are gathered, from the <link=ID>…</link> tags of the text.
        public TMP_TextInfo textInfo
        {
            get
            {
                var info = new TMP_TextInfo();
                var links = new List<TMP_LinkInfo>();
                foreach (Match m in Regex.Matches(m_text ?? "", "<link=\"?([^\">]*)\"?>(.*?)</link>", RegexOptions.Singleline))
                    links.Add(new TMP_LinkInfo { id = m.Groups[1].Value });
                info.linkInfo = links.ToArray();
                info.linkCount = links.Count;
                return info;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public int linkCount;
    }

    public struct TMP_LinkInfo
    {
        internal string id;
        public string GetLinkID() => id;
    }

    public static class TMP_TextUtilities
    {
        // Nothing is laid out, so a click on a text is taken as a click on its first link, if it has one.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) => text.textInfo.linkCount > 0 ? 0 : -1;
    }
}
