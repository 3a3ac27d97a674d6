using UnityEngine;

public static class TextMeshExtensions {

    /// <summary>
    /// sets the color of the Text Mesh, this is a weird color change so will only be useful if your TextMesh is a dynamic font,
    /// the default font that Unity uses for TextMeshes is not a dynamic font. If you have a dynamic font you will need to modify the
    /// Since the color change method uses the mesh colors it can cause the text to look more jagged, as such you may need to play around with
    ///  your TextMesh fonts Character size and font size values to make your text us a larger texture for a better look.
    /// </summary>
    /// <param name="aText"></param>
    /// <param name="color"></param>
    /// <returns></returns>
    public static TextMesh SetColor(this TextMesh aText, Color color)
    {
        // Mesh.colors returns a copy, so a new array is built and assigned back. A mesh with no
        // vertex colors gives length 0, and nothing changes. Editing sharedMesh also affects
        // anything else using that mesh.
        MeshFilter mfilter =aText.GetComponent<MeshFilter>();
	    Mesh mesh =mfilter.sharedMesh;
        Color[] colorarray = new Color[mesh.colors.Length];
        for (int i = 0; i < colorarray.Length; i++)
        {
            colorarray[i] = color;
        }
        mesh.colors = colorarray;
        return aText;
    }
}
