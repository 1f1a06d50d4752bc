/*
 * Only in the editor, after each level load, gives every MeshRenderer whose name contains "LOD"
 * plus an index a new material using the unlit shader, coloured with the LODs entry at that index.
 * With ignoreLODZero set, index 0 is skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using Cube;

public class LODMaterialColorChanger : MonoBehaviour
{
  
	[SerializeField] private Shader unlitShader;
	[SerializeField] private bool ignoreLODZero;
	[SerializeField] List<Color> LODs = new List<Color>();


	private void OnEnable() {
		LevelLoader.LevelLoadedParameterless += RecolourLODs;
    }

    private void OnDisable() {
        LevelLoader.LevelLoadedParameterless -= RecolourLODs;
	}


    public void RecolourLODs()
	{
		if (!Application.isEditor) return;

		MeshRenderer[] meshRenderers = FindObjectsOfType<MeshRenderer>();
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			int lodNum = 0;
			if (ignoreLODZero) lodNum++;

			// Every index whose text the name contains gets applied, and later ones win: "LOD10"
			// also contains "LOD1", so it ends with LODs[10] once the list has 11 entries.
			for (; lodNum < LODs.Count; lodNum++)
			{
				if (meshRenderers[i].name.Contains("LOD" + lodNum))
				{
					ChangeRenderColour(meshRenderers[i], LODs[lodNum]);
				}
			}
		}
	}

	private void ChangeRenderColour(MeshRenderer meshRenderer, Color color)
	{
		// A new material is made for each renderer on every load, not shared between renderers.
		Material material = new Material(unlitShader);

		material.SetColor("_Color", color);
		meshRenderer.material = material;
    }
}
