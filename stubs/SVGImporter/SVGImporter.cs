// Replacement for the SVG Importer asset (outside code): the vector graphics the game shows are
// kept as state, nothing is drawn.
using UnityEngine;

namespace SVGImporter
{
    public class SVGAsset : Object
    {
    }

    public class SVGRenderer : MonoBehaviour
    {
        public Color color = Color.white;
        public SVGAsset vectorGraphics;
    }

    public class SVGImage : MonoBehaviour
    {
        public SVGAsset vectorGraphics;
    }

    public class SVGFrameAnimator : MonoBehaviour
    {
        public int frameIndex;
    }
}
