/*
 * Builds a stone's look from part models kept in assembledParts, each tagged with a
 * BoccePropertyType and a model index. AddPart parents a model under this object and records it,
 * and RemovePart destroys every part of a given type. SetColor and SetMaterial restyle each part
 * through its CurlingStoneLookModel component, which every part model is expected to carry.
 */
using UnityEngine;
using System.Collections.Generic;

public class CurlingStoneLookAssembler : MonoBehaviour {

    [System.Serializable]
    public class AssembledPart {
        public BoccePropertyType type;
        public int modelIndex;
        public GameObject model;
    }

    public List<AssembledPart> assembledParts = new List<AssembledPart>();


    public bool HasPart(BoccePropertyType type, int id) {
        foreach(AssembledPart part in assembledParts) {
            if(part.type == type && part.modelIndex == id) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the model of the first part with that type, or null when none is assembled.
    /// </summary>
    public GameObject GetPart(BoccePropertyType type) {
        foreach(AssembledPart part in assembledParts) {
            if(part.type == type) {
                return part.model;
            }
        }
        return null;
    }

    public void AddPart(GameObject part, BoccePropertyType type, int modelIndex) {
        AssembledPart assembledPart = new AssembledPart();
        assembledPart.model = part;
        assembledPart.type = type;
        assembledPart.modelIndex = modelIndex;

        BoccePartInit(assembledPart.model);  
        
        assembledParts.Add(assembledPart);
    }

        public void RemovePart(BoccePropertyType type) {
        int count = assembledParts.Count;
        // Walks backwards so RemoveAt does not shift entries that have not been checked yet.
        for(int i = count-1; i >= 0; i--) {
            if(assembledParts[i].type == type) {
                Destroy(assembledParts[i].model);
                assembledParts.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Assigning transform.parent keeps the world pose and recomputes the local one, so the local
    /// position and rotation are saved first and reapplied to place the part the same way relative
    /// to this object.
    /// </summary>
    public void BoccePartInit(GameObject boccePart) {
        //we have to save original rotation and positions, because of bug in unity, parenting is not written properly
        Quaternion rot = boccePart.transform.localRotation;
        Vector3 pos = boccePart.transform.localPosition;
        boccePart.transform.parent = this.transform;
        boccePart.transform.localPosition = pos;
        boccePart.transform.localRotation = rot;
        boccePart.transform.localScale = Vector3.one;
    }

    public void SetColor(Color col) {
        foreach(AssembledPart part in assembledParts) {
            CurlingStoneLookModel model = part.model.GetComponent<CurlingStoneLookModel>();
            model.handleRenderer.material.SetColor("_Color", col);
        }
    }

    public void SetMaterial(Material stoneMaterial, Material handleMaterial, bool keepOldTexture) {
        foreach(AssembledPart part in assembledParts) {
            CurlingStoneLookModel model = part.model.GetComponent<CurlingStoneLookModel>();
            Material old = model.stoneRenderer.material;
            model.stoneRenderer.material = stoneMaterial;
            // Copies the texture of the replaced material onto the new one, so only the shading
            // changes.
            if(keepOldTexture)
                model.stoneRenderer.material.mainTexture = old.mainTexture;
            old = model.handleRenderer.material;
            model.handleRenderer.material = handleMaterial;
            if(keepOldTexture)
                model.handleRenderer.material.mainTexture = old.mainTexture;
        }
    }
}
