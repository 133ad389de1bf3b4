/*
 * Stores a map from GameSound to an integer event value in a Unity component. Because Unity does
 * not serialize Dictionary, the map is mirrored through the serializable EditorList. Before
 * serialization the dictionary is flattened into EditorList, pairing entries by position with
 * ValueGuidList. After deserialization both collections are rebuilt from EditorList. A shared
 * instance is created lazily from a Resources prefab.
 */
using Assets.Scripts;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Mono
{
    [Serializable]
    public
    class EditorListItem
    {
        public GameSound GameSoundName;
        public int AkEventValue;
        public AkGuidValue AkGuidValueClass;

        public EditorListItem(GameSound gameSoundName, int akEventValue)
        {
            GameSoundName = gameSoundName;
            AkEventValue = akEventValue;
        }

        public void SetGuidValue(AkGuidValue valueGuid)
        {
            AkGuidValueClass = valueGuid;
        }
    }

    [Serializable]
    public
    class AkGuidValue
    {
        /// <summary>
        /// Holds 16 bytes, the size of a GUID.
        /// </summary>
        public byte[] valueGuid = new byte[16];
    }

    [Serializable]
    public class AkSoundsDataBank : MonoBehaviour, ISerializationCallbackReceiver
    {
        private static AkSoundsDataBank _instance = null;

        public static AkSoundsDataBank Instance
        {
            get
            {
                if(_instance == null)
                {
                    // Clones the Resources prefab; if it is missing or isn't a GameObject, null is
                    // returned and the next call tries again.
                    var soundsInstance = Instantiate(Resources.Load("AkSoundsDataBank")) as GameObject;
                    if (soundsInstance == null)
                        return null;
                    _instance = soundsInstance.GetComponent<AkSoundsDataBank>();
                }
                return _instance;
            }
        }

        public List<AkGuidValue> ValueGuidList = new List<AkGuidValue>();
        public List<EditorListItem> EditorList = new List<EditorListItem>();
        public Dictionary<GameSound, int> SoundList = new Dictionary<GameSound, int>();

        public void OnBeforeSerialize()
        {
            EditorList.Clear();
            foreach (KeyValuePair<GameSound, int> kvp in SoundList)
            {
                EditorList.Add(new EditorListItem(kvp.Key, kvp.Value));
            }

            // The GUID is matched by index, so the i-th dictionary entry takes ValueGuidList[i];
            // entries past the end of that list get a new AkGuidValue.
            for (var i = 0; i < SoundList.Count; i++)
            {
                if (i < ValueGuidList.Count)
                    EditorList[i].SetGuidValue(ValueGuidList[i]);
                else
                    EditorList[i].SetGuidValue(new AkGuidValue());
            }
        }

        public void OnAfterDeserialize()
        {
            SoundList = new Dictionary<GameSound, int>();
            ValueGuidList = new List<AkGuidValue>();
            for (var i = 0; i < EditorList.Count; i++)
            {
                // Only the first item for each GameSound is kept, and its GUID is skipped with it,
                // so SoundList and ValueGuidList stay the same length.
                if (SoundList.ContainsKey(EditorList[i].GameSoundName))
                    continue;
                SoundList.Add(EditorList[i].GameSoundName, EditorList[i].AkEventValue);
                ValueGuidList.Add(EditorList[i].AkGuidValueClass);
            }
        }
    }
}
