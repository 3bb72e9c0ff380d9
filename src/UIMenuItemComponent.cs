/*
 * Displays one menu entry: its label, a selection marker, a random-colour flicker while the
 * selected item has focus, and a short scale pulse after Interact. Prepare must be called first,
 * because it caches the RectTransform used for height and the default text colour that Refresh
 * restores.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class UIMenuItemComponent : MonoBehaviour
{
    private SimpleTimer m_interactTimer = new SimpleTimer(0.333f);

    private static readonly Vector3 NormalScale = Vector3.one;
    private static readonly Vector3 InteractScale = new Vector3(1.5f, 1.5f, 1);

    public Text ItemText;

    public GameObject Selected;

    private RectTransform m_rectTransform;

    private bool m_wasinteracted = false;

    private bool m_isFocused = false;

    private Color m_defaultTextColor;

    public void Prepare()
    {
        m_rectTransform = GetComponent<RectTransform>();
        m_defaultTextColor = ItemText.color;
    }

    public void Reset(BaseUIMenuItem item, bool isSelected, bool focused)
    {
        m_wasinteracted = false;
        m_interactTimer.Reset();
        Refresh(item, isSelected, focused);
    }

    public void Refresh(BaseUIMenuItem item, bool isSelected, bool focused)
    {
        string label = item.Name;
        // A non-empty value is appended after a colon, giving "Name : Value"; otherwise only the
        // name is shown.
        if (item.Value.Length > 0)
        {
            label = $"{item.Name} : {item.Value}";
        }
        ItemText.text = label;
        Selected.SetActive(isSelected);
        // Focus counts only on the selected item. Losing it restores the cached colour, since
        // Update overwrites the colour every frame while focused.
        m_isFocused = isSelected && focused;
        if(!m_isFocused)
        {
            ItemText.color = m_defaultTextColor;
        }
    }

    public void Interact()
    {
        m_wasinteracted = true;
        m_interactTimer.Reset();
    }

    public float GetHeight()
    {
        return m_rectTransform.rect.height;
    }

    void Update()
    {
        if (m_wasinteracted)
        {
            if (m_interactTimer.Update())
            {
                ItemText.gameObject.transform.localScale = NormalScale;
                m_wasinteracted = false;
            }
            else
            {
                // For normalised time 0, 0.5 and 1, the factor is 1, 0 and 1, so the text grows to
                // 1.5 scale at the midpoint and shrinks back.
                var factor = Mathf.Abs((m_interactTimer.NormalisedTime * 2.0f) - 1);
                ItemText.gameObject.transform.localScale = Vector3.Lerp(InteractScale, NormalScale, factor);
            }
        }
        if (m_isFocused)
        {
            ItemText.color = UnityEngine.Random.ColorHSV();
        }
    }
}
