// Stand-in for Unity UI graphics (UnityEngine.UI.Graphic, MaskableGraphic, Image, RawImage, Text): values kept, nothing drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        protected Color m_Color = Color.white;
        /// <summary>
        /// Only stored; Unity also marks the graphic for redraw.
        /// </summary>
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => gameObject.MakeRect();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                StandIn.Engine.RaiseTextShown(this, value);
            }
        }
    }
}
