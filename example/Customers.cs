// Customers: the speech bubble, bid and bills templates of the UI canvas, the customer and ghost prefabs
// (Resources "AIAgents/...") and the act objects that customers walk through (spawner, path, exit, register).
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static partial class GameScenes
{
    // The customers the acts use: category (Pleb, Mats, Punk...) and faction per name (ActPlans names each act's categories).
    public static readonly (string category, string name, AICustomerPersona.Faction faction)[] Customers =
    {
        ("Pleb", "Bob", AICustomerPersona.Faction.None), ("Pleb", "Alice", AICustomerPersona.Faction.None),
        ("Mats", "Mats", AICustomerPersona.Faction.Mats), ("Punk", "Sid", AICustomerPersona.Faction.Punk),
        ("Ascetic", "Agathe", AICustomerPersona.Faction.Ascetics), ("Classical", "Cyprien", AICustomerPersona.Faction.Classical),
        ("Pagan", "Perrine", AICustomerPersona.Faction.Pagans), ("Craftsman", "Corentin", AICustomerPersona.Faction.Craftsmen),
    };

    // Registers the customer prefabs and the Act 1 ghost (it gives the hat with this id) under Resources "AIAgents/".
    public static void RegisterCustomerPrefabs(int ghostHat = 1)
    {
        foreach (var c in Customers)
        {
            var customer = c;
            Host.RegisterPrefab("AIAgents/Customer." + c.category + "." + c.name, () => CustomerPrefab(customer.category, customer.name, customer.faction));
        }
        Host.RegisterPrefab("AIAgents/Special.Ghost_Act1.Ghost", () => GhostPrefab("Act1", "Ghost", ghostHat));
    }

    public static GameObject CustomerPrefab(string category, string name, AICustomerPersona.Faction faction, int budget = 5000)
    {
        var root = new GameObject("Customer." + category + "." + name);
        root.AddComponent<CapsuleCollider>();
        var voice = root.AddComponent<AudioSource>();
        root.AddComponent<NavMeshAgent>().speed = 3.5f;
        var controller = root.AddComponent<AICustomerController>();
        controller.bellSource = root.Add<AudioSource>("Bell");
        controller.Set("speechBubbleTransform", root.Child("SpeechPoint").transform);
        root.Add<Animator>("Model");
        var sound = root.GetComponent<CustomerSoundPlayer>();
        sound.customerVoiceSource = voice;
        sound.customerFootstepSource = root.Add<AudioSource>("Footsteps");
        sound.customerPositiveReactions = new[] { Host.NewAudioClip("Positive", 1) };
        sound.customerNegativeReactions = new[] { Host.NewAudioClip("Negative", 1) };
        sound.customerBuy = new[] { Host.NewAudioClip("Buy", 1) };
        var persona = root.GetComponent<AICustomerPersona>();
        persona.faction = faction;
        persona.parentFaction = AICustomerPersona.Faction.None;
        persona.budget = budget;
        persona.authorImage = Resources.Load<Sprite>("UI/Portraits/" + name);
        return root;
    }

    // A ghost customer: buys like a customer, then gives its hat and fades out.
    public static GameObject GhostPrefab(string act, string name, int hat)
    {
        var root = CustomerPrefab("Ghost", name, AICustomerPersona.Faction.None);
        root.name = "Special.Ghost_" + act + "." + name;
        root.AddComponent<CustomerGiveHatOnBuy>()
            .Set("hatToGive", hat)
            .Set("hatImage", Resources.Load<Sprite>("UI/Hats/" + hat))
            .Set("deadParticlePrefab", Host.Prefab(() => new GameObject("GhostDust").AddComponent<ParticleSystem>()));
        return root;
    }

    // The act objects customers need: ActManager with AIAgentStorage, DayCycle, AgentSpawner (spawn location at the
    // path's start) and GhostSpawner, the NavPath from the door into the gallery, the Exit and the register.
    // (A 300-second day and a customer every 15 to 35 seconds: the components' own defaults.)
    public static AgentSpawner ActCustomerObjects()
    {
        IdleSpotSelector.areaSize = 8f; // the gallery floor customers idle on (the stand-in's NavMesh has no walls)
        var act = new GameObject("ActManager");
        act.AddComponent<ActManager>();
        var spawner = act.AddComponent<AgentSpawner>();
        act.AddComponent<GhostSpawner>();
        var navPath = act.Add<NavPath>("NavPath");
        navPath.path = new[] { new Vector3(0, 0, -12), new Vector3(0, 0, -8), new Vector3(0, 0, -4) }
            .Select((p, i) => { var node = navPath.gameObject.Child("Node" + i); node.transform.position = p; return node.transform; }).ToArray();
        ((Transform)spawner.Get("agentSpawnLocation")).position = navPath.path[0].position;
        var exit = new GameObject("Exit") { tag = "Exit" };
        exit.AddComponent<Exit>();
        exit.transform.position = new Vector3(0, 0, -4);
        var register = new GameObject("RegisterDesk").Child("Register", typeof(BoxCollider)).AddComponent<InteractableRegister>();
        register.transform.position = new Vector3(4, 0.5f, 0);
        register.gameObject.layer = LayerMask.NameToLayer("Interactable");
        var drawer = register.gameObject.Child("Drawer");
        drawer.AddComponent<RegisterTrigger>();
        return spawner;
    }

    static partial void BuildSpeechTemplates(SpeechBubbleManager speech)
    {
        var sounds = speech.gameObject.AddComponent<UISoundScript>();
        sounds.uISS = speech.GetComponent<AudioSource>();

        var bubble = (SpeechBubbleInstance)speech.Get("speechBubblePrefab");
        var popup = Popup(bubble, 150);
        bubble.Set("worldBubble", Rect(bubble.gameObject, "WorldBubble"))
            .Set("authorFields", new[] { popup.Add<Text>("Author") })
            .Set("contentBoxes", new[] { popup.Add<Text>("Content") })
            .Set("paintingImage", popup.Child("Portrait", typeof(RectTransform)).Add<RawImage>("Painting"))
            .Set("landscapeImage", popup.Child("Landscape", typeof(RectTransform)).Add<RawImage>("Painting"))
            .Set("authorImage", popup.Add<Image>("AuthorImage"));

        var bid = (BidInstance)speech.Get("bidPrefab");
        popup = Popup(bid, 200);
        bid.gameObject.AddComponent<Animator>();
        bid.bidSource = bid.gameObject.AddComponent<AudioSource>();
        var bar = popup.Add<ProgressBar>("Timer");
        Rect(bar.gameObject, "Fill");
        bid.Set("portraitImage", popup.Add<Image>("Portrait"))
            .Set("paintingImage", popup.Child("Portrait", typeof(RectTransform)).Add<RawImage>("Painting"))
            .Set("landscapeImage", popup.Child("Landscape", typeof(RectTransform)).Add<RawImage>("Painting"))
            .Set("header", popup.Add<Text>("Header"))
            .Set("content", popup.Add<Text>("Content"))
            .Set("bid", WithText(popup.Add<Text>("Bid"), "{0}€"))
            .Set("acceptButton", popup.Button("Accept", null, null))
            .Set("denyButton", popup.Button("Deny", null, null))
            .Set("haggleButton", popup.Button("Haggle", null, null))
            .Set("progressBar", bar);

        var bills = (BillsInstance)speech.Get("billsPrefab");
        popup = Popup(bills, 160);
        bills.Set("notificationTypeImage", popup.Add<Image>("Type"))
            .Set("contentContextImage", popup.Add<Image>("Context"))
            .Set("header", popup.Add<Text>("Header"))
            .Set("balanceText", popup.Add<Text>("Balance"))
            .Set("moneyLeftText", popup.Add<Text>("MoneyLeft"));
    }

    // The template's own RectTransform (it is parented under the manager) and its popup bubble that pops on a curve.
    static GameObject Popup(NotificationInstance template, float height)
    {
        template.gameObject.AddComponent<RectTransform>();
        template.popupBubble = Rect(template.gameObject, "Popup");
        template.popupBubble.sizeDelta = new Vector2(400, height);
        template.Set("popupCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
        return template.popupBubble.gameObject;
    }

    static RectTransform Rect(GameObject parent, string name) => (RectTransform)parent.Child(name, typeof(RectTransform)).transform;

    static Text WithText(Text text, string value) { text.text = value; return text; }
}
