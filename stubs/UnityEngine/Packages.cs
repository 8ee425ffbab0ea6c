// Stand-in for the packages the scripts use beside the engine: Unity UI (Image, Button), the
// post-processing stack (PostProcessVolume), Cinemachine (CinemachineVirtualCamera) and TextMesh Pro
// (TextMeshProUGUI with its text info and mesh). They record what is set; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float fill = 1;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Select only records the object in Host.selected; in Unity UI it makes the button the
        /// event system's selected object.
        /// </summary>
        public void Select() => Host.selected = gameObject;

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void Invoke() => listeners.ForEach(call => call());
        }
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : Behaviour
    {
        public float weight;
    }
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : Behaviour
    {
        public Transform Follow, LookAt;
        public int Priority;
    }
}

namespace TMPro
{
    public enum TextRenderFlags { DontRender = 0, Render = 255 }

    [Flags]
    public enum TMP_VertexDataUpdateFlags { Colors32 = 16 }

    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int vertexIndex;
    }

    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
        public Vector2[] uvs0, uvs2;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];
    }

    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public float fontSize = 36;
        public TextRenderFlags renderMode = TextRenderFlags.Render;
        [NonSerialized] public TMP_TextInfo textInfo = new TMP_TextInfo();
        [NonSerialized] Mesh textMesh;
        public Mesh mesh => textMesh ??= new Mesh();

        /// <summary>Lays one quad (4 vertices) per character, visible unless white space.</summary>
        public void ForceMeshUpdate()
        {
            string laid = text ?? "";
            var info = new TMP_TextInfo { characterCount = laid.Length, characterInfo = new TMP_CharacterInfo[laid.Length] };
            var mesh = new TMP_MeshInfo { vertices = new Vector3[laid.Length * 4], uvs0 = new Vector2[laid.Length * 4], uvs2 = new Vector2[laid.Length * 4] };
            for (int i = 0; i < laid.Length; i++)
            {
                info.characterInfo[i] = new TMP_CharacterInfo { isVisible = !char.IsWhiteSpace(laid[i]), vertexIndex = i * 4 };
                for (int corner = 0; corner < 4; corner++)
                    mesh.vertices[i * 4 + corner] = new Vector3(i * fontSize / 2 + (corner / 2) * fontSize / 2, (corner == 1 || corner == 2) ? fontSize : 0, 0);
            }
            info.meshInfo[0] = mesh;
            textInfo = info;
        }

        /// <summary>
        /// Both methods are empty in this stub, so vertex edits made through textInfo never reach a
        /// mesh; in TextMesh Pro they push the edited data to the rendered mesh.
        /// </summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }
        public void UpdateGeometry(Mesh mesh, int index) { }
    }
}
