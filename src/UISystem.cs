/*
 * Switches a fixed set of UI panel GameObjects on and off by bit mask, where bit i of Panel
 * selects panelArr[i]. PushPanelState saves the current mask on a stack before applying a new one,
 * and PopPanelState restores the saved mask, which gives back navigation through menus. Applying a
 * mask sends OnOpen only to panels that have just become visible. The lookup methods map a mask
 * back to panel objects or components.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
///     This class is responsible for switching between the UI panels (easel, painting inspector, economy overview, menus, win/lose and credits).
///     When switching modes, it sends the message OnOpen to every panel that has just been opened.
///     This allows objects to become interactable when they are opened.
/// </summary>

public class UISystem : MonoBehaviour
{
    // Singleton
    static UISystem _inst;
    /// <summary>
    /// Set in Start, so it is null for any caller that runs before this component's Start.
    /// </summary>
    public static UISystem instance
    {
        get
        {
            return _inst;
        }
    }

    // Panel data //
    [SerializeField] private GameObject easel = null;
    [SerializeField] private GameObject paintingInspector = null;
    [SerializeField] private GameObject economyOverviewUI = null;
    [SerializeField] private GameObject mainMenu = null;
    [SerializeField] private GameObject gameMenu = null;
    [SerializeField] private GameObject winPanel = null;
    [SerializeField] private GameObject losePanel = null;
    [SerializeField] private GameObject creditsUI = null;

	public SpeechBubbleManager speechManager;
    
    // Logic //
    GameObject[] panelArr;
    public bool locked;

    /// <summary>
    /// Each value is one bit whose position must match the panel's index in panelArr as built in
    /// Start, so masks can combine panels, e.g. EASEL | ECONOMY_OVERVIEW is 5.
    /// </summary>
    public enum Panel
    {
        NONE = 0,
        EASEL = 1,
        PAINTING_INSPECTOR = 1 << 1,
        ECONOMY_OVERVIEW = 1 << 2,
        MAIN_MENU = 1 << 3,
        GAME_MENU = 1 << 4,
        WIN_PANEL = 1 << 5,
        LOSE_PANEL = 1<< 6,
        CREDITS = 1 << 7,
        BACKGROUND = 1 << 8,
        END = CREDITS + 1
    }

    /// <summary>
    /// Counts the halvings of CREDITS down to 1, plus one: 128 halves seven times, giving 8, one
    /// per bit-flag panel.
    /// </summary>
    public static int N_PANELS
    {
        get
        {
            int result = (int) Panel.CREDITS;
            int exp = 1;
            while( result > 1 )
            {
                result /= 2;
                exp++;
            }
            return exp;
        }
    }

    /// <summary>
    /// A stack containing the current UI state, for current menu navigation.
    /// </summary>
    [ShowInInspector] Stack<Panel> panelStateStack = new Stack<Panel>();
    public Panel panelStates { get; private set; }
    
    // LOGIC Functions //
    
    void Start()
    {
        _inst = this;
        DontDestroyOnLoad(this.gameObject);

        // Initialize panel array
        panelArr = new GameObject[]
        {
            easel,
            paintingInspector,
            economyOverviewUI,
            mainMenu,
            gameMenu,
            winPanel,
            losePanel,
            creditsUI
        };
        // Every panel must be assigned, and all are made active first because Unity does not send
        // messages to inactive objects; otherwise hidden panels would miss Initialize.
        foreach( GameObject panel in panelArr )
            panel.SetActive( true );
        BroadcastMessage( "Initialize" );
        // Pushes the starting NONE mask and hides every panel; this bottom entry is never removed
        // by Pop or Clear.
        PushPanelState( Panel.NONE );
    }

    void Update()
    {

    }

    private void SetPanelsToShow( Panel panels )
    {
        // Computes the newly shown bits before panelStates is overwritten, e.g. going from 5
        // (easel, economy overview) to 3 (easel, painting inspector) gives 3 & ~5 = 2, so only the
        // inspector gets OnOpen.
        Panel newPanels = ( Panel ) ( ( int ) panels & ~( int ) panelStates );
        panelStates = panels;
        
        for( int i = 0; i < panelArr.Length; i++ )
        {
            int bitValue = 1 << i;
            panelArr[i].SetActive( ( ( int ) panels & bitValue ) == bitValue );
            if( ( ( int ) newPanels & bitValue ) == bitValue )
                panelArr[i].SendMessage( "OnOpen", SendMessageOptions.DontRequireReceiver );
        } 
    }

    public void PushPanelState( Panel panels )
    {
        // A mask containing the win panel is ignored while the easel is showing, leaving the stack
        // and panels untouched.
        if( ( ( panelStates & Panel.EASEL ) == Panel.EASEL ) && ( ( panels & Panel.WIN_PANEL ) == Panel.WIN_PANEL ) )
            return;

        panelStateStack.Push( panelStates );
        SetPanelsToShow( panels );
    }
    public void PopPanelState()
    {
        Debug.Log( "POP STATE" );
        // With one entry left nothing happens, so the bottom state from Start stays as a floor.
        if(panelStateStack.Count > 1)
            SetPanelsToShow( panelStateStack.Pop() );
    }

    public void Clear()
    {
        Debug.Log("CLEAR");
        // Drops everything above the bottom entry and shows it; Peek relies on Start having pushed
        // that entry.
        while( panelStateStack.Count > 1 )
        {
            Debug.Log("CLR");
            panelStateStack.Pop();
        }
        SetPanelsToShow( panelStateStack.Peek() );
    }

    /// <summary>
    /// Returns the first panel in bit order whose bit is in the mask and, when onlyActive is set,
    /// is active; null if none match.
    /// </summary>
    public GameObject GetPanelObject( Panel panel, bool onlyActive = true )
    {
        for( int i = 0; i < panelArr.Length; i++ )
        {
            int bitValue = 1 << i;
            if( ( ( int ) panel & bitValue ) == bitValue )
            {
                if( panelArr[i].activeSelf || !onlyActive )
                    return panelArr[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Like GetPanelObject, but skips matching panels without a T component.
    /// </summary>
    public T GetPanel<T>( Panel panel, bool onlyActive = true ) where T : MonoBehaviour
    {
        for( int i = 0; i < panelArr.Length; i++ )
        {
            int bitValue = 1 << i;
            if( ( ( int ) panel & bitValue ) == bitValue )
            {
                if( panelArr[i].activeSelf || !onlyActive )
                {
                    Debug.Log("GOT PANEL");
                    T panelComponent = panelArr[i].GetComponent<T>();
                    if( panelComponent != null )
                        return panelComponent;
                }
            }
        }
        return null;
    }
    public GameObject[] GetPanels( Panel panel, bool onlyActive = true )
    {
        List<GameObject> objects = new List<GameObject>();
        for( int i = 0; i < panelArr.Length; i++ )
        {
            int bitValue = 1 << i;
            if( ( ( int ) panel & bitValue ) == bitValue )
            {
                if( panelArr[i].activeSelf || !onlyActive )
                    objects.Add( panelArr[i] );
            }
        }
        return objects.ToArray();
    }

    private void OnBigCloseButtonClicked()
    {
        // BroadcastMessage reaches this object and its active children, so hidden panels do not
        // receive OnCloseButtonPressed.
        BroadcastMessage( "OnCloseButtonPressed" );
    }
}
