/*
 * Keeps the hat unlock flags and the chosen hat index, puts the chosen hat's prefab on the
 * character's "head_joint", and persists both values to a local file and to a cloud file. Awake
 * loads the disk save and asks for the cloud copy, Start forces hat 0 unlocked and applies it, and
 * the cloud callback merges its flags in and reapplies. SetHat and UnlockHat both save right away,
 * so every visible change is written to disk and cloud. hats, unlockedHats and hatSounds are
 * indexed in parallel by hat id, and the "pi-to", "garvivik" and "matt" language keys change
 * what SetHat does.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Analytics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


[ResourceSingleton]
public class Wardrobe : MonoSingleton<Wardrobe>
{
    public enum HatCode
    { 
        NoHat,
        Pirate,
        HalloweenHorseHead,
        BobRoss,
        Wizard,
        DankSunglasses,
        HackerHat,
        RedCap,
        FrogHat,
        ForkensteinHat,
        MelonHat,
        PhantomHat,
        PumpkinHat,
        SkeletonHat,
        WitchHat
    };
    
    /// <summary>
    /// Index into hats of the hat being worn; 0 is the hat that is always unlocked and that cycling
    /// wraps back to.
    /// </summary>
    public int currentHat = 0;
    public GameObject[] hats;
    /// <summary>
    /// One flag per entry of hats; LoadHatsFromDisk replaces this array with one sized to
    /// hats.Length.
    /// </summary>
    public bool[] unlockedHats;
    public AudioClip[] hatSounds;
    public AudioSource hatAudio;
    /// <summary>
    /// Invoked after hat data is loaded from disk or merged from the cloud.
    /// </summary>
    public readonly UnityEvent hatDataChanged = new UnityEvent();

    [SerializeField]
    private GameObject parent;

    [SerializeField][Translateable]
    string unlockHatNotifactionTitle = "New Hat";
    
    /// <summary>
    /// The instantiated hat currently on the head, destroyed before the next one is made.
    /// </summary>
    GameObject selectedHat = null;

    public static string SaveFilePath => Application.persistentDataPath + "/save/hats.sav";

    #region Init

    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        Load();
    }

    void Awake()
    {
        instance = this;
        LoadHats();
    }
    
    void Start()
    {
        // Hat 0 is forced unlocked, so NextHat always has an unlocked hat to land on after
        // wrapping.
        unlockedHats[0] = true;
        SetHat();
        
        //Pirate mode means no other hats are allowed.
        if (TranslationStore.Instance.currentKey.Equals("pi-to"))
        {
            Debug.Log("Wardrobe: Pirate mode means no other hats are allowed.");
            Instance.UnlockHat(HatCodeToId(HatCode.Pirate));
        }
    }

    public static Wardrobe instance { get; private set; }
    #endregion
    #region Update

    void Update()
    {

    }

    public bool IsHatUnlocked(int hatID)
    {
        return this.unlockedHats[hatID];
    }

    public void NextHat()
    {
        // Advances and skips locked hats by recursing, wrapping to 0 past the end. Example with
        // four hats unlocked as [T,T,F,T] and currentHat 1: 2 is locked, so it recurses to 3,
        // which is worn; the next call goes to 4, which wraps to 0.
        currentHat++;
        if(currentHat >= hats.Length)
        {
            currentHat = 0;
            // hatSounds is indexed like hats, so it needs at least as many entries.
            PlayHatSound(hatSounds[currentHat]);
            SetHat();
        }
        else if(currentHat < hats.Length)
        {
            if(unlockedHats[currentHat] == true)
            {
                PlayHatSound(hatSounds[currentHat]);
                SetHat();
            }
            if(unlockedHats[currentHat] == false)
            {
                NextHat();
            }
        }
    }


    public void SetHat()
    {
        //no hats :(
        if(TranslationStore.Instance.currentKey.Equals("garvivik") || TranslationStore.Instance.currentKey.Equals("matt"))
        {
            // Guest modes return before anything is destroyed or saved, so no hat is shown and
            // nothing is written.
            return;
        }

        if(selectedHat != null)
        {
            Destroy(selectedHat);
        }

        // The head is looked up by name on every call, and if it is missing the old hat is still
        // destroyed and the state is still saved.
        parent = GameObject.Find("head_joint");
        if(parent != null)
        {
            //Pirate mode means no other hats are allowed.
            if(TranslationStore.Instance.currentKey.Equals("pi-to"))
            {
                selectedHat = Instantiate(hats[HatCodeToId(HatCode.Pirate)]);
                selectedHat.transform.SetParent(parent.transform, false);
                // Pirate mode always wears the pirate hat and sets the index to it, so the pirate
                // mode choice is what gets saved.
                currentHat = HatCodeToId(HatCode.Pirate);
                Debug.Log("Wardrobe: Pirate mode means no other hats are allowed.");

            } //Yay, any hat is allowed
            else
            {
                selectedHat = Instantiate(hats[currentHat]);
                selectedHat.transform.SetParent(parent.transform, false);
            }
        }

        SaveHats();
    }

    public static int HatCodeToId(HatCode hat)
    {
        // Only Pirate and HalloweenHorseHead have ids; every other code logs a warning and maps to
        // 0.
        switch (hat)
        {
            case HatCode.Pirate:
                return 1;
            case HatCode.HalloweenHorseHead:
                return 2;
            default:
                Debug.LogWarning("Tried to convert invalid HatCode");
                return 0;
        }
    }

    public void UnlockHatAndShowNotification(int hatID, Sprite hatImage)
    {
        UnlockHat(hatID);

        // Reports the unlocked hat id to Unity Analytics as the "hatFound" event.
        Analytics.CustomEvent("hatFound", new Dictionary<string, object> { { "hat", hatID.ToString() } });
        
        var notification = UISystem.instance.speechManager.CreateHatUnlock(unlockHatNotifactionTitle, "", hatImage, 8);
        // Links the notification to this hat id before its display sequence starts.
        NotificationPutOnHatTrigger.AddTriggerToNotification(notification, hatID);
        notification.StartCoroutine(notification.PlaySequence(null));
    }

    public void UnlockHat(int hatID)
    {
        unlockedHats[hatID] = true;
        Debug.Log("Wardrobe: Unlocked hat " + hatID + ".");
      
        SaveHats();
    }

    #endregion
    #region Save & Load

    private void SaveHats()
    {
        // Makes sure the save folder exists, because FileStream will not create it.
        Directory.CreateDirectory(Application.persistentDataPath + "/save");

        var formatter = new BinaryFormatter();

        // Save to disk
        using (var stream = new FileStream(SaveFilePath, FileMode.Create))
        {
            var wardrobeData = new WardrobeData();
            wardrobeData.unlockedHats = unlockedHats;
            wardrobeData.currentHat = currentHat;
            formatter.Serialize(stream, wardrobeData);
        }

        // Save to Steam cloud
        using (var stream = new MemoryStream())
        {
            var wardrobeData = new WardrobeData();
            wardrobeData.unlockedHats = unlockedHats;
            wardrobeData.currentHat = currentHat;
            formatter.Serialize(stream, wardrobeData);
            var data = new byte[stream.Length];
            // The stream is rewound after serializing so Read copies the bytes from the start.
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(data, 0, data.Length);
            Player.Instance.steam.WriteFileToCloud("hats.dat", data);
        }
    }

    void LoadHats()
    {
        LoadHatsFromDisk();
        // The disk data is loaded first, so when the cloud callback runs it merges its data into
        // state from the disk.
        Player.Instance.steam.ReadFileFromCloud("hats.dat", LoadHatsFromCloud);
    }

    private void LoadHatsFromCloud(byte[] data)
    {
        if (data == null)
            return;

        var formatter = new BinaryFormatter();
        // The binder limits the stream to WardrobeData, so any other type makes deserialization
        // throw.
        formatter.Binder = new WardrobeDataBinder();

        using (MemoryStream stream = new MemoryStream(data))
        {
            var wardrobeData = formatter.Deserialize(stream) as WardrobeData;

            // OR together all unlocked hats
            for (int i=0; i < unlockedHats.Length && i < wardrobeData.unlockedHats.Length; ++i)
                unlockedHats[i] |= wardrobeData.unlockedHats[i];

            currentHat = wardrobeData.currentHat;
            SetHat();
        }

        hatDataChanged.Invoke();
    }

    private void LoadHatsFromDisk()
    {
        if (File.Exists(SaveFilePath))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new WardrobeDataBinder();
            using (FileStream stream = new FileStream(SaveFilePath, FileMode.Open))
            {
                var wardrobeData = (WardrobeData)formatter.Deserialize(stream);

                // The new array is sized to the current hats list, and the saved flags are copied
                // over it; hats not in the save start locked, flags past the list are dropped.
                unlockedHats = new bool[hats.Length];
                for (int i=0; i < unlockedHats.Length && i < wardrobeData.unlockedHats.Length; ++i)
                    unlockedHats[i] = wardrobeData.unlockedHats[i];
                            
                currentHat = wardrobeData.currentHat;
            }
            hatDataChanged.Invoke();
        }

        Debug.Log("Wardrobe: Loaded hats.");
    }

    #endregion
    #region Audio

    private void PlayHatSound(AudioClip clip)
    {
        if(clip != null)
        {
            hatAudio.PlayOneShot(clip);
        }
    }

    #endregion
}

[System.Serializable]
class WardrobeData
{
    public bool[] unlockedHats;
    public int currentHat;
}

sealed class WardrobeDataBinder : SerializationBinder
{
    /// <summary>
    /// Only the full name of WardrobeData is accepted; every other type name throws.
    /// </summary>
    public override System.Type BindToType(string assemblyName, string typeName)
    {
        if (typeName == typeof(WardrobeData).FullName)
            return typeof(WardrobeData);
        throw new SerializationException("Unexpected type in hat save data: " + typeName);
    }
}
