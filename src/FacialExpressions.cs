using SVGImporter;
using UnityEngine;

/// <summary>
/// Shows one face per expression, indexed by ExpressionType, on its SVGRenderer.
/// </summary>
public class FacialExpressions : MonoBehaviour
{
    public enum ExpressionType
    {
        Default,
        ChargingUp,
        Sad
    }

    public SVGAsset[] Expressions;

    public void SetExpression(ExpressionType expression)
    {
        GetComponent<SVGRenderer>().vectorGraphics = Expressions[(int)expression];
    }
}
