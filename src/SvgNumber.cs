/*
 * Displays an integer through child SVGFrameAnimator objects, one per digit in child order,
 * setting each frame index to its digit and optionally hiding leading zeros by collapsing their
 * widths. SetValue zero-pads to the child count, and OnValidate reapplies Value in the editor.
 */
using System.Linq;
using System.Collections.Generic;
using SVGImporter;

using UnityEngine;
using UnityEngine.UI;


[ExecuteInEditMode]
public class SvgNumber : MonoBehaviour
{
    private class Constants
    {
        public const int CharacterOrigin = 48; // '0'
    }

    public int Value;
    public bool Resize;

    public void SetValue(int value)
    {
        List<SVGFrameAnimator> digits = new List<SVGFrameAnimator>();

        foreach (Transform child in transform)
        {
            digits.Add(child.GetComponent<SVGFrameAnimator>());
        }

        string formatString = new string('0', digits.Count);
        // Pads to one digit per child: with 3 children, 7 becomes "007" and the frames are 0, 0,
        // 7; a longer number shows only its first digits.Count characters.
        string digitsText = value.ToString(formatString);

        for (int i = 0; i < digits.Count; i++)
        {
            var frameAnimator = digits[i];
            var digit = digitsText[i];

            frameAnimator.frameIndex = (digit - Constants.CharacterOrigin) % 10;
        }

        // Hide 0 prefixes
        var firstDigit = digitsText.IndexOfAny(new char[] { '1', '2', '3', '4', '5', '6', '7', '8', '9' });

        // For zero, no nonzero digit exists, so the first two slots count as leading zeros; with 3
        // children a single 0 stays visible.
        if (digitsText == formatString)
            firstDigit = 2;

        // Resize
        float width = 0;

        for (int i = 0; i < digits.Count; i++)
        {
            var digit = digits[i];

            if (Resize)
            {
                var rect = digit.transform as RectTransform;

                // Leading zero slots get zero width and the rest get Size each, and the parent is
                // sized to the sum: "007" with Size 14 gives a width of 14.
                if (i < firstDigit)
                {
                    rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
                }
                else
                {
                    rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Size);
                    width += Size;
                }
            }
        }

        if (Resize)
        {
            var parent = transform as RectTransform;
            parent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }
    }

    private void OnValidate()
    {
        this.SetValue(Value);
    }

    public float Size = 14f;
    public string Format = "0";
}
