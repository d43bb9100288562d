using System;
using UnityEngine;
using System.IO.Compression;


// Is sent to platform for saving and loading
[System.Serializable]
public class SerializedEaselPainting
{
    public byte[] bytes;

    public int width;
    public int height;

    public SerializedStrokeRecord strokeRecord;
    public bool hasPainting;

    public Texture2D GetTexture()
    {
        Texture2D texture = new Texture2D(width, height);
        texture.LoadImage(bytes);
        return texture;
    }
}

// Is sent to platform for saving and loading
[System.Serializable]
public class SerializedHistoricalPainting
{
    public byte[] bytes;

    public int width;
    public int height;
    public PaintingScore score;

    public enum Act
    {
        Unknown,
        Act1,
        Act2,
        Act3
    }

    public Act actMadeIn;
    public bool isLandscape;
    public int price = 0;
    public bool wasSold = false;

    public Texture2D GetTexture()
    {
        Texture2D texture = new Texture2D(width, height);
        texture.LoadImage(bytes);
        return texture;
    }
}

// Is sent to platform for saving and loading
[Serializable]
public class SaveData
{
    public DateTime timeStamp { get; set; }
    public bool CanContinue { get; set; }


    public int money { get; set; }                                  // How much money does the player have
    public float[] fame { get; set; }                               // How famous is the player in each act
    public string sceneName { get; set; }                           // What scene is the player in
    public SerializedEaselPainting easelPainting { get; set; }      // What is the easel painting
    public SerializedPainting[] scenePaintings { get; set; }        // What paintings have been shown on the walls
    public SerializedHistoricalPainting[] historicalPaintings { get; set; } // What paintings have been sold
    public bool sprayToolUnlocked { get; set; }                     // Spraycan unlocked?
    public bool lazyToolUnlocked { get; set; }                      // Lasso unlocked?

    public SingleFireNotification[] Hints { get; set; }             // Array of hints fired
}

// Is sent to platform for saving and loading
[System.Serializable]
public class SteamSaveData
{
    public SaveData saveData;
    public string[] phistIds;
    public string[] phists;
};

public class SaveDataManager : MonoSingleton<SaveDataManager>
{
    public SaveDataManager()
    {
        saveData = new SaveData();
    }

    public SaveData saveData { get; private set; }

    public void Populate(Player player, PlayerEconomy playerEconomy, Painting[] paintings, string sceneName)
    {

    }
}
