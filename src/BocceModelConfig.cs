/*
 * Loads an asset of bocce part definitions from Resources, where each part lists candidate models
 * and looks. It builds or tears down a stone on an assembler, using the look index that player
 * settings store for each part type. On first access, Init records each look's index and owning
 * part and computes each part's line-length and weight ranges. It then multiplies those ranges
 * across all parts into overall ranges. Applying a look reuses the assembler's part when the model
 * id matches; otherwise it instantiates the model and swaps it in. Either way it then sets a
 * texture that is loaded by name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public class BocceModelConfig : ScriptableObject
{
    protected static BocceModelConfig instance_;
    public List<BoccePart> bocceModels = new List<BoccePart>();

    public static BocceModelConfig instance
    {
        get
        {
            if(instance_ == null)
            {
                // Init runs only on this first load; if no asset of this type is found, the "as"
                // cast yields null and the Init call throws.
                instance_ = Resources.Load("BocceModelConfig", typeof(BocceModelConfig)) as BocceModelConfig;
                instance_.Init();
            }
            return instance_;
        }
    }

    public FloatRange difficultyMultRange { get; protected set; }
    public FloatRange weightRange { get; protected set; }

    public BoccePart GetBoccePart(int index)
    {
        // Out-of-range indices are clamped to the ends, so index 7 with three parts returns the
        // part at index 2.
        return bocceModels[Mathf.Clamp(index, 0, bocceModels.Count - 1)];
    }

    protected void Init()
    {
        // Both ranges start at 1, so the loop leaves each bound as the product of every part's
        // bound; parts with length ranges 1–2 and 0.5–1.5 give a difficulty range of 0.5–3. With
        // no parts, both ranges stay 1–1.
        FloatRange diffMult = new FloatRange() { min = 1.0f, max = 1.0f };
        FloatRange weights = new FloatRange() { min = 1.0f, max = 1.0f };
        foreach(BoccePart part in bocceModels)
        {
            part.Init();
            diffMult.min *= part.lengthRange.min;
            diffMult.max *= part.lengthRange.max;
            weights.min *= part.weightRange.min;
            weights.max *= part.weightRange.max;
        }

        difficultyMultRange = diffMult;
        weightRange = weights;
    }

    public void CreateBocce(BocceAssembler bocceAssembler)
    {
        foreach(BoccePart part in bocceModels)
        {
            // The look for each part comes from the active index saved for that part's type, and
            // ApplyLook clamps it into the look list.
            part.ApplyLook(bocceAssembler, GGPlayerSettings.instance.BoccePropertyForType(part.type).activeIndex);
        }
    }
    public void DeleteBocce(BocceAssembler bocceAssembler)
    {
        foreach(BoccePart part in bocceModels) 
        {
            // Removal goes by part type alone, whatever model is currently attached.
            bocceAssembler.RemovePart(part.type);
        }
    }

    public void CreateBocce(CurlingStoneLookAssembler lookAssembler)
    {
        foreach (BoccePart part in bocceModels)
        {
            part.ApplyLook(lookAssembler, GGPlayerSettings.instance.BoccePropertyForType(part.type).activeIndex);
        }
    }
    public void DeleteBocce(CurlingStoneLookAssembler lookAssembler)
    {
        foreach (BoccePart part in bocceModels)
        {
            lookAssembler.RemovePart(part.type);
        }
    }

    [System.Serializable]
    public class Version
    {
        public List<CountVersion> versions = new List<CountVersion>();

        /// <summary>
        /// Entries are checked in list order and the first whose maxVersionWithCount is at least
        /// version decides. With entries (max 2, count 3) and (max 5, count 6), version 4 and
        /// listCount 10 give 6, and version 7 falls through to 10.
        /// </summary>
        public int getCountForVersion(int version, int listCount)
        {
            foreach(CountVersion cv in versions)
            {
                if(version <= cv.maxVersionWithCount)
                {
                    return Mathf.Min(cv.count, listCount);
                }
            }
            return listCount;
        }

        [System.Serializable]
        public class CountVersion
        {
            public int maxVersionWithCount;
            public int count;
        }
    }

    [System.Serializable]
    public class BoccePart
    {
        public BoccePropertyType type;
        public List<GameObject> model = new List<GameObject>();
        public List<ModelLook> look = new List<ModelLook>();
        public Version versions = new Version();

        public FloatRange lengthRange { get; protected set; }
        public FloatRange weightRange { get; protected set; }

        public void Init()
        {
            // Both ranges are seeded from look[0], so a part with no looks throws here.
            FloatRange lengthRange = new FloatRange();
            lengthRange.max = lengthRange.min = look[0].lineLength;

            FloatRange weightRange = new FloatRange();
            weightRange.max = weightRange.min = look[0].weight;

            int index = 0;
            foreach(ModelLook modelLook in look)
            {
                // Each look is given its list position and owning part, which isOwned depends on.
                modelLook.Init(this, index);

                lengthRange.max = Mathf.Max(modelLook.lineLength, lengthRange.max);
                lengthRange.min = Mathf.Min(modelLook.lineLength, lengthRange.min);

                weightRange.max = Mathf.Max(modelLook.weight, weightRange.max);
                weightRange.min = Mathf.Min(modelLook.weight, weightRange.min);
                ++index;
            }

            this.lengthRange = lengthRange;
            this.weightRange = weightRange;
        }

        public void ApplyLook(BocceAssembler bocceAssembler, int lookIndex)
        {
            ModelLook newLook = look[Mathf.Clamp(lookIndex, 0, look.Count - 1)];
            Debug.Log(newLook.modelID);

            // if has the part already, just change the texture
            GameObject boccePart = null;
            // The assembler is asked about the model id too, so a look with the same model only
            // changes the texture, while a different model replaces the part.
            if(bocceAssembler.HasPart(type, newLook.modelID)) 
            {
                Debug.Log("Has part");
                boccePart = bocceAssembler.GetPart(type);
            }
            // if doesn't have part, create new, add to assembler
            else
            {
                Debug.Log("Doesn't have part");
                boccePart = CreateBoccePart(newLook);
                // The old part of this type is removed before the new one is added with its model
                // id, which later HasPart calls compare against.
                bocceAssembler.RemovePart(type);
                bocceAssembler.AddPart(boccePart, type, newLook.modelID);
            }

            ChangeTexture(boccePart, newLook);
        }

        public void ApplyLook(CurlingStoneLookAssembler lookAssembler, int lookIndex)
        {
            ModelLook newLook = look[Mathf.Clamp(lookIndex, 0, look.Count - 1)];
            Debug.Log(newLook.modelID);

            // if has the part already, just change the texture
            GameObject boccePart = null;
            if (lookAssembler.HasPart(type, newLook.modelID))
            {
                Debug.Log("Has part");
                boccePart = lookAssembler.GetPart(type);
            }
            // if doesn't have part, create new, add to assembler
            else
            {
                Debug.Log("Doesn't have part");
                boccePart = CreateBoccePart(newLook);
                lookAssembler.RemovePart(type);
                lookAssembler.AddPart(boccePart, type, newLook.modelID);
            }

            ChangeTexture(boccePart, newLook);
        }

        private GameObject CreateBoccePart(ModelLook newLook)
        {
            // Unlike the look list, the model list is indexed by modelID without clamping.
            GameObject boccePart = GameObject.Instantiate(model[newLook.modelID]);

            ChangeTexture(boccePart, newLook);

            return boccePart;
        }

        private void ChangeTexture(GameObject boccePart, ModelLook newLook)
        {
            // Parts without a CurlingStoneLookModel component keep their current texture.
            CurlingStoneLookModel sm = boccePart.GetComponent<CurlingStoneLookModel>();
            if(sm == null)
            {
                return;
            }
            sm.stoneRenderer.material.mainTexture = ModelLook.LoadTexture(newLook.textureName);
        }

        public ModelLook GetModelLook(int index)
        {
            return look[Mathf.Clamp(index, 0, look.Count - 1)];
        }
    }

    [System.Serializable]
    public class ModelLook
    {
        public int modelID;
        public string textureName;
        public float lineLength = 1.0f;
        public float weight = 20.0f;
        public int dollarPrice;
        public int coinPrice;
        /// <summary>
        /// Not serialized, so it is only set by Init at runtime; isOwned needs Init to have run
        /// first.
        /// </summary>
        [System.NonSerialized] private BoccePart part_;
        public int index { get; protected set; }
        public BoccePart part
        {
            get { return part_; }
            protected set { part_ = value; }
        }

        public void Init(BoccePart part, int index)
        {
            this.index = index;
            this.part = part;
        }

        public static Texture LoadTexture(string textureName)
        {
            return Resources.Load<Texture>("stone-textures/" + textureName);
        }

        public bool isOwned
        {
            get
            {
                // Ownership is looked up by the part's type plus this look's position in the look
                // list.
                return PlayerInventory.instance.isOwned(part.type, index);
            }
        }
    } 
}
