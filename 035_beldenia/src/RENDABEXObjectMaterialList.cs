/*
 * Takes a copy of a renderer's material colours in Awake so they can be copied back later. An
 * object with a Renderer also adds this component to each direct child, and each child's own Awake
 * repeats the process further down. An object without a Renderer is marked hollow, adds nothing to
 * its children and is skipped on restore.
 */
using System.Collections.Generic;
using UnityEngine;

public class RENDABEXObjectMaterialList : MonoBehaviour
{
    public List<Material> _materials = new List<Material>();

    private Renderer ren;

    bool isHollow;

    private void Awake()
    {
        if (!gameObject.GetComponent<Renderer>())
        {
            
            isHollow = true;
            return;
        } 

        ren = GetComponent<Renderer>();
        foreach (Material material in ren.materials)
        {
            // A new Material copy keeps the stored colours unchanged when the renderer's materials
            // are recoloured later.
            _materials.Add(new Material(material));
        }

        foreach (Transform child in GetComponentInChildren<Transform>())
        {
            child.gameObject.AddComponent<RENDABEXObjectMaterialList>();
        }
    }

    public void SetBackMaterials()
    {
        SetMaterialsToOrigin();

        if(transform.childCount > 0)
        {
            // GetComponentsInChildren reaches every descendant and includes this object, so
            // SetBackMaterials restores the whole subtree.
            foreach (Transform child in GetComponentsInChildren<Transform>())
            {
                if (child.gameObject.GetComponent<RENDABEXObjectMaterialList>())
                {
                    child.GetComponent<RENDABEXObjectMaterialList>().SetMaterialsToOrigin();
                }
            }
        }
    }

    public void SetMaterialsToOrigin()
    {
        if (!isHollow)
        {
            // Index i pairs each material with the copy taken at the same position in Awake.
            for (int i = 0; i < ren.materials.Length; i++)
            {
                ren.materials[i].color = _materials[i].color;
            }
        } 
    }
}
