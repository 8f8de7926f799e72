/*
 * Lazily loads an asset of preset stones from Resources, each preset a list of part types paired
 * with look indices. Loading runs no Init step.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public class SinglePlayerBocceConfig : ScriptableObject
{
    protected static SinglePlayerBocceConfig instance_;
    public List<SingleplayerBocce> bocce = new List<SingleplayerBocce>();

    public static SinglePlayerBocceConfig instance
    {
        get
        {
            if(instance_ == null)
            {
                // If no asset is found, instance_ stays null, so the next access tries to load it
                // again.
                instance_ = Resources.Load("SinglePlayerBocceConfig", typeof(SinglePlayerBocceConfig)) as SinglePlayerBocceConfig;
            }
            return instance_;
        }
    }

    [System.Serializable]
    public class BoccePartInfo
    {
        public int lookIndex;
        public BoccePropertyType type;
    }

    [System.Serializable]
    public class SingleplayerBocce
    {
        public List<BoccePartInfo> parts;
    }
}
