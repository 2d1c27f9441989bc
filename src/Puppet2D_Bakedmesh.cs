using UnityEngine;




#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class Puppet2D_Bakedmesh : MonoBehaviour {
    public SkinnedMeshRenderer skin;

    // Use this for initialization
    void Start()
    {
        skin = GetComponent<SkinnedMeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (skin)
        {
            Mesh mesh = new Mesh();
            skin.BakeMesh(mesh);

            int i = 0;
            foreach (Transform t in transform)
            {
                if (!float.IsNaN(mesh.vertices[i].x))
                {
                    t.localPosition = mesh.vertices[i];
                }
                else
                {
                    Debug.LogWarning("vertex " + i + " is corrupted");
                }

                i++;
            }


            DestroyImmediate(mesh);
        }
    }
}
