// Stand-in for TextMesh Pro: a text label, the one member that src/ and example/ call.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text { get; set; } = "";
    }
}
