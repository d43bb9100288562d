// The day, the economy and the gallery (J21–J26): the painting inspector and economy overview panels, the notification
// templates of the speech manager, and builders for the day objects of an act scene (the bed, a gallery slot, hints, news,
// the introduction and the tool unlocks).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    static RectTransform DayRect(this GameObject parent, string name, float width, float height)
    {
        var rt = (RectTransform)parent.Child(name, typeof(RectTransform)).transform;
        rt.sizeDelta = new Vector2(width, height);
        return rt;
    }

    static InputField DayInput(this GameObject parent, string name)
    {
        var input = parent.Add<InputField>(name);
        input.textComponent = input.gameObject.Add<Text>("Text");
        return input;
    }

    // PaintingInspectorUI: name field, OK (rename), trash, frame upgrade, save PNG, screenshot, tweet (English only, hidden when
    // the player hides Twitter), close; the Twitter sharer and setup windows (closed) and the WeChat QR share (Chinese only),
    // whose wraps frame the easel's canvas with a 57-pixel banner below it.
    static partial void BuildInspectorPanel(GameObject panel)
    {
        var inspector = panel.AddComponent<PaintingInspectorUI>();
        var name = panel.DayInput("Name");
        panel.Button("OK", inspector, "OnOkButtonPressed");
        panel.Button("Trash", inspector, "TrashPainting");
        panel.Button("Upgrade", inspector, "OnUpgradeButtonPressed");
        panel.Button("Save", inspector, "OnSaveButtonPressed");
        panel.Button("Screenshot", inspector, "OnSaveScreenshotButtonPressed");
        var tweet = panel.Button("Tweet", inspector, "OnTweetButtonPressed");
        tweet.gameObject.AddComponent<IxsaBex.VisibleBaseonLang>().languageLimit = IxsaBex.ELanguage.English;
        panel.AddComponent<HideIfNoTwitter>().Set("objects", new[] { tweet.gameObject });
        panel.Button("Close", inspector, "OnCloseButtonPressed");

        var sharerGo = panel.Child("TwitterSharer", typeof(RectTransform)).Inactive();
        var sharer = sharerGo.AddComponent<TwitterPaintingSharer>();
        var tweetInput = sharerGo.DayInput("Tweet");
        ((RectTransform)tweetInput.transform).sizeDelta = new Vector2(400, 120);
        ((RectTransform)sharerGo.transform).sizeDelta = new Vector2(500, 400);
        sharer.Set("input", tweetInput).Set("paintingNameInput", name).Set("paintingImage", sharerGo.Add<RawImage>("Painting"))
            .Set("closeButton", sharerGo.Add<Button>("Close")).Set("tweetButton", sharerGo.Add<Button>("TweetButton"))
            .Set("panel", (RectTransform)sharerGo.transform);

        var setupGo = panel.Child("TwitterSetup", typeof(RectTransform)).Inactive();
        setupGo.AddComponent<TwitterSetupWindow>().Set("getCodeButton", setupGo.Add<Button>("GetCode"))
            .Set("applyButton", setupGo.Add<Button>("Apply")).Set("closeButton", setupGo.Add<Button>("Close"))
            .Set("codeInput", setupGo.DayInput("Code")).Set("sharer", sharer);

        var qrGo = panel.Child("WeChatShare", typeof(RectTransform));
        var qr = qrGo.AddComponent<IxsaBex.QRCodeShare>();
        var wechat = qrGo.Child("WechatPanel", typeof(RectTransform)).Inactive().AddComponent<IxsaBex.WechatPanel>();
        wechat.Set("painting", wechat.gameObject.Add<RawImage>("Painting")).Set("qrCode", wechat.gameObject.Add<RawImage>("QRCode"))
            .Set("success", wechat.gameObject.Child("Success").Inactive()).Set("failure", wechat.gameObject.Child("Failure").Inactive());
        qr.Set("request", qrGo.AddComponent<IxsaBex.SharePictureRequest>()).Set("panel", wechat)
            .Set("uploading", qrGo.Child("Uploading").Inactive())
            .Set("imageWrap", new Texture2D(EaselCanvasWidth, EaselCanvasHeight + 57)).Set("imageWrapLandscape", new Texture2D(EaselCanvasHeight, EaselCanvasWidth + 57));
        qrGo.Button("Share", qr, "ClickShare").gameObject.AddComponent<IxsaBex.VisibleBaseonLang>().languageLimit = IxsaBex.ELanguage.Chinese;

        inspector.Set("nameText", name).Set("paintingSharer", sharer).Set("paintingSharerQR", qr)
            .Set("twitterSetupWindow", setupGo.GetComponent<TwitterSetupWindow>()).Set("qrCodeShare", qr);
    }

    // EconomyOverviewUI: the category, last week and this week columns, their sums, the cash field and a close button.
    static partial void BuildEconomyPanel(GameObject panel)
    {
        var economy = panel.AddComponent<EconomyOverviewUI>();
        economy.Set("defaultFontUsed", new Font { name = "Arial" })
            .Set("categoriesParent", panel.DayRect("Categories", 200, 400))
            .Set("lastWeekParent", panel.DayRect("LastWeek", 100, 400))
            .Set("currentWeekParent", panel.DayRect("CurrentWeek", 100, 400))
            .Set("lastWeekSumField", panel.Add<Text>("LastWeekSum"))
            .Set("currentWeekSumField", panel.Add<Text>("CurrentWeekSum"))
            .Set("cashField", panel.Add<Text>("Cash"));
        panel.Button("Close", economy, "OnCloseButtonPressed");
    }

    // The "Notification" and "HatUnlock" templates: a bubble with type and context images, header, content and OK button.
    public static void BuildNotificationTemplates(SpeechBubbleManager speech)
    {
        foreach (var template in new[] { (InformationInstance)speech.Get("notificationPrefab"), (InformationInstance)speech.Get("hatUnlockPrefab") })
        {
            template.gameObject.AddComponent<RectTransform>();
            var bubble = template.gameObject.DayRect("Bubble", 400, 100);
            var go = bubble.gameObject;
            go.AddComponent<Image>();
            var content = go.Add<Text>("Content");
            content.rectTransform.sizeDelta = new Vector2(300, 60);
            template.popupBubble = bubble;
            template.Set("popupCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)))
                .Set("notificationTypeImage", go.Add<Image>("Type")).Set("contentContextImage", go.Add<Image>("Context"))
                .Set("header", go.Add<Text>("Header")).Set("content", content).Set("okButton", go.Add<Button>("OK"));
        }
    }

    public static InteractableBed BuildBed(Vector3 position)
    {
        var go = new GameObject("Bed");
        go.transform.position = position;
        go.layer = LayerMask.NameToLayer("Interactable");
        return go.AddComponent<InteractableBed>();
    }

    // A wall slot: a frame holding the InteractablePainting that paintings hang in, with the camera's view point.
    public static InteractablePainting BuildGallerySlot(Vector3 position)
    {
        var frame = new GameObject("Frame");
        frame.transform.position = position;
        var slot = frame.Child("Slot", typeof(BoxCollider));
        slot.layer = LayerMask.NameToLayer("Interactable");
        var view = frame.Child("CameraViewPoint");
        view.transform.localPosition = new Vector3(0, 0, -2);
        return slot.AddComponent<InteractablePainting>().Set("cameraViewPoint", view.transform);
    }

    public static ProgressionHinter BuildProgressionHinter(AICustomerPersona.Faction[] factions, params Hint[] hints) =>
        new GameObject("ProgressionHinter").AddComponent<ProgressionHinter>().Set("hints", new FameHint { hints = hints, factions = factions });

    public static NewsArticles BuildNewsArticles(string title, params string[] content)
    {
        var news = new GameObject("NewsArticles", typeof(TranslateObjectTreeOnLoad)).AddComponent<NewsArticles>();
        news.title = title;
        news.content = content;
        news.image = Resources.Load<Sprite>("UI/News");
        return news;
    }

    public static GameIntroductor BuildGameIntroductor(IntroductionInfo easel, IntroductionInfo register, IntroductionInfo scroll) =>
        new GameObject("GameIntroductor", typeof(TranslateObjectTreeOnLoad)).AddComponent<GameIntroductor>()
            .Set("easelIntroduction", easel).Set("registerIntroduction", register).Set("scrollHint", scroll);

    public static ShowIntroductionNotification BuildIntroductionNotification(int hoursUntilAppearance) =>
        new GameObject("IntroductionNotification").AddComponent<ShowIntroductionNotification>().Set("hoursUntilAppearance", hoursUntilAppearance);

    // The tool unlocks of an act: the steady-pen (lazy) brush and the spray can, each at a fame level of some factions.
    public static GameObject BuildToolUnlocks(float lazyFame, float sprayFame, params AICustomerPersona.Faction[] factions)
    {
        var go = new GameObject("ToolUnlocks", typeof(TranslateObjectTreeOnLoad));
        go.AddComponent<UnlockLazyTool>().Set("fameToUnlockAt", lazyFame).Set("forFactions", factions).Set("notificationText", "You have unlocked the steady pen.");
        go.AddComponent<UnlockSprayTool>().Set("fameToUnlockAt", sprayFame).Set("forFactions", factions).Set("notificationText", "You have unlocked the spray can.");
        return go;
    }

    // The ProgressionTutorials singleton's prefab: its one-time hints as fame grows.
    public static ProgressionTutorials ProgressionTutorialsPrefab()
    {
        var factions = new[] { AICustomerPersona.Faction.Hipster, AICustomerPersona.Faction.Punk, AICustomerPersona.Faction.Mats };
        return new GameObject("ProgressionTutorials", typeof(TranslateObjectTreeOnLoad)).AddComponent<ProgressionTutorials>().Set("Hints", new[]
        {
            new ProgressionHintDefinition { title = "Getting known", text = "People start to talk about your paintings.", fame = 0.1f, factions = factions, acts = new string[0], hintData = new SingleFireNotification() },
            new ProgressionHintDefinition { title = "Rising star", text = "Your fame grows: customers will pay more.", fame = 0.4f, factions = factions, acts = new string[0], hintData = new SingleFireNotification() },
        });
    }
}
