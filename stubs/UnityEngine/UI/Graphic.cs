// Stand-in for Unity's UnityEngine.UI Graphic/MaskableGraphic/Text/Image/RawImage: values only, no drawing.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] private int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        // 粗略排版：每字宽半个字号，行高一个字号，超出 RectTransform 宽度则折行
        public virtual float preferredHeight
        {
            get
            {
                var rt = rectTransform;
                float width = rt != null ? rt.sizeDelta.x : 0f;
                int lines = 0;
                foreach (var line in m_Text.Split('\n'))
                {
                    float w = line.Length * m_FontSize * 0.5f;
                    lines += width > 0f ? Math.Max(1, (int)Math.Ceiling(w / width)) : 1;
                }
                return lines * m_FontSize;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public override void SetNativeSize()
        {
            // This sets sizeDelta to the sprite's pixel size only, while Unity divides it by
            // pixelsPerUnit and also sets anchorMax to anchorMin.
            if (m_Sprite != null && rectTransform != null)
                rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        public override void SetNativeSize()
        {
            // Unity also scales the size by uvRect and sets anchorMax to anchorMin, while this
            // sets sizeDelta only.
            if (m_Texture != null && rectTransform != null)
                rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
        }
    }
}
