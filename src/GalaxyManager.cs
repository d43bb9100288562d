/*
 * Keeps one persistent component that starts the GOG Galaxy SDK, requests sign-in and pumps SDK
 * events every frame. On enable it runs Init, then ListenersInit, then SignIn. When sign-in
 * succeeds, the authentication listener's callback, reached through ProcessData in Update, records
 * the user's ID and adds the achievements, friends and (if logged on) storage components to the
 * same GameObject. Disabling destroys those feature components and disposes the listener, and
 * destruction of the live manager shuts the SDK down and clears Instance. The query helpers catch SDK errors, log them
 * and return false or null instead.
 */
using Galaxy.Api;
using UnityEngine;

public class GalaxyManager
    : MonoBehaviour
{
    #region Properties
    /// <summary>
    /// Set by the first instance to wake; later copies remove their own component in Awake, and
    /// OnDestroy of that first instance sets it back to null.
    /// </summary>
    public static GalaxyManager Instance;

    /// <summary>
    /// These three stay null until sign-in succeeds and a Start method adds them; a destroyed
    /// component compares equal to null again, so a Start method can add it anew.
    /// </summary>
    public StatsAndAchievements StatsAndAchievements;
    public Friends Friends;
    public Storage Storage;
    
    /// <summary>
    /// Reads a static field, so every instance reports the same ID.
    /// </summary>
    public GalaxyID MyGalaxyID { get { return myGalaxyID; } }
    /// <summary>
    /// True only when GalaxyInstance.Init returned without throwing.
    /// </summary>
    public bool GalaxyFullyInitialized { get { return galaxyFullyInitialized; } }   
    #endregion

    #region MonoBehaviour
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        } else
        {
            // Destroys only this component, not the GameObject it sits on.
            Destroy(this);
        }
    }

    void OnEnable()
    {
        // Init must run before SignIn, which goes through GalaxyInstance.User(); a failed Init is
        // only logged, so SignIn still runs and logs its own error.
        this.Init();
        this.ListenersInit();
        this.SignIn();
    }

    private void Update()
    {
        // Listener callbacks such as OnAuthSuccess run from inside this call, so no sign-in result
        // arrives while the component is inactive.
        GalaxyInstance.ProcessData();
    }

    void OnDisable()
    {
        // Feature components are destroyed before the listener that created them is disposed.
        ShutdownAllFeatureClasses();
        this.ListenersDispose();
    }

    void OnDestroy()
    {
        // A duplicate removed in Awake leaves the SDK and Instance to the live manager.
        if (Instance == this)
        {
            GalaxyInstance.Shutdown( true );

            Instance = null;
        }
        Destroy(this);
    }

    #endregion

    #region Init
    private void Init()
    {       
        InitParams initParams = new InitParams(clientID, clientSecret);

        Debug.Log("Initializing GalaxyPeer instance...");

        try
        {
            GalaxyInstance.Init(initParams);
            this.galaxyFullyInitialized = true;
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("Init failed for reason " + e);
            this.galaxyFullyInitialized = false;
        }
    }
    #endregion

    #region Listeners 
    /*
        Initialization of listeners is done here because we need to first have 
        a client peer api initialized (and preferably signed in)
     */
    public class AuthenticationListener
        : GlobalAuthListener
    {
        public override void OnAuthSuccess()
        {
            Debug.Log("Successfully signed in");

            // Stored in the static field so that MyGalaxyID on the manager can read it.
            myGalaxyID = GalaxyInstance.User().GetGalaxyID();

            // Achievements and friends start on any successful sign-in, but storage also requires
            // IsLoggedOn to report true.
            GalaxyManager.Instance.StartStatsAndAchievements();
            GalaxyManager.Instance.StartFriends();
            if (GalaxyManager.Instance.IsLoggedOn()) 
            { 
                GalaxyManager.Instance.StartStorage(); 
            }
        } 
 
        public override void OnAuthFailure(FailureReason failureReason) 
        { 
            Debug.LogWarning("Failed to sign in for reason " + failureReason); 
        } 

        public override void OnAuthLost() 
        { 
            Debug.LogWarning("Authorization lost"); 
        } 
    };

    private void ListenersInit()
    {
        // Created only when absent; ListenersDispose clears it, so enabling again makes a new one.
        if (this.authListener == null)
        {
            this.authListener = new AuthenticationListener();
        }
    }

    private void ListenersDispose()
    {
        if (this.authListener != null)
        {
            ((IGalaxyListener)(this.authListener)).Dispose();
            this.authListener = null;
        }        
    }

    #endregion

    #region Features 
    public void StartStatsAndAchievements()
    {
        // The null check keeps each feature to one component, so repeated sign-ins add nothing
        // new.
        if (StatsAndAchievements == null)
        {
            StatsAndAchievements = gameObject.AddComponent<StatsAndAchievements>();
        }
    }

    public void ShutdownStatsAndAchievements()
    {
        if (StatsAndAchievements != null)
        { 
            // Unity destroys the component at the end of the frame, not at once.
            Destroy(StatsAndAchievements);
        }
    }

    public void StartFriends()
    {
        if(Friends == null)
        {
            Friends = gameObject.AddComponent<Friends>();
        }
    }

    public void ShutdownFriends()
    {
        if(Friends != null)
        {
            Destroy(Friends);
        }
    }

    public void StartStorage()
    {
        if(Storage == null)
        {
            Storage = gameObject.AddComponent<Storage>();
        }
    }

    public void ShutdownStorage()
    {
        if(Storage != null)
        {
            Destroy(Storage);
        }
    }

    public void ShutdownAllFeatureClasses()
    {
        this.ShutdownStatsAndAchievements();
        this.ShutdownFriends();
        this.ShutdownStorage();
    }
    #endregion

    #region Auth
    private void SignIn()
    {
        Debug.Log("Signing user in...");

        try
        {
            GalaxyInstance.User().SignInGalaxy();
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("SignIn failed for reason " + e);
        }
    }

    /// <summary>
    /// Pass silent = true to poll without logging; returns false both when the user is not signed
    /// in and when the SDK throws.
    /// </summary>
    public bool IsSignedIn(bool silent = false)
    {
        bool signedIn = false;

        if (!silent)
        {
            Debug.Log("Checking SignedIn status...");
        }

        try
        {
            signedIn = GalaxyInstance.User().SignedIn();

            if (!silent)
            {
                Debug.Log("User SignedIn: " + signedIn.ToString());
            }
        }
        catch (GalaxyInstance.Error e)
        {
            if (!silent) 
            { 
                Debug.LogWarning("Could not check user signed in status for reason " + e); 
            }
        }

        return signedIn;
    }

    /// <summary>
    /// Checked apart from SignedIn; OnAuthSuccess uses this result to decide whether to start
    /// Storage. Returns false if the SDK throws.
    /// </summary>
    public bool IsLoggedOn(bool silent = false)
    {
        bool logged = false;

        if (!silent)
        {
            Debug.Log("Checking LoggedOn status...");
        }

        try
        {
            logged = GalaxyInstance.User().IsLoggedOn();

            if (!silent)
            {
                Debug.Log("User logged on: " + logged.ToString());
            }
        } 
        catch (GalaxyInstance.Error e)
        {
            if (!silent) 
            { 
                Debug.LogWarning("Could not check user logged on status for reason " + e); 
            }
        }

        return logged;
    }
    private readonly string clientID =
    "YOUR_CLIENT_ID";
    private readonly string clientSecret =
    "YOUR_CLIENT_SECRET";

    #endregion

    #region Apps 
    /// <summary>
    /// A false result can mean either that the DLC is absent or that the query failed; only the log
    /// tells them apart.
    /// </summary>
    public bool IsDlcInstalled(ulong productID)
    {
        bool installed = false;

        Debug.Log("Checking is DLC " + productID + " installed");

        try
        {
            installed = GalaxyInstance.Apps().IsDlcInstalled(productID);
            Debug.Log("DLC " + productID + " installed " + installed);
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("Could not check is DLC " + productID + " installed for reason " + e);
        }

        return installed;
    }

    /// <summary>
    /// Returns null when the SDK throws, so callers must handle a null language.
    /// </summary>
    public string GetCurrentGameLanguage()
    {
        string language = null;

        Debug.Log("Checking current game language");

        try
        {
            language = GalaxyInstance.Apps().GetCurrentGameLanguage();
            Debug.Log("Current game language is " + language);
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.Log("Could not check current game language for reason " + e);
        }

        return language;
    }
    #endregion

    #region Private members 
    private static GalaxyID myGalaxyID;
    private bool galaxyFullyInitialized = false;
    /// <summary>
    /// Created by ListenersInit and disposed by ListenersDispose.
    /// </summary>
    public AuthenticationListener authListener;
    #endregion
}
