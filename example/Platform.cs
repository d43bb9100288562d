// Builders for the platform and sharing jobs (J36-J41): the web server stand-in pointed at by the game's addresses, and
// the objects the scenes would hold (painting of the week, WeChat share, Twitter windows, website buttons).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using WebServices;

public static class Platform
{
    // The address of the Ubbi Dubbi web form that Ubbidubbify.Translate posts to.
    public const string UbbiDubbiFormUrl = "http://pbskids.org/cgi-registry/zoom/ubbidubbi.cgi";

    // Starts the web server for the painting-of-the-week host (files of artFolder), the WeChat share server (pictures kept
    // in shareFolder) and the Ubbi Dubbi form, and points the game's addresses at it (process-wide settings).
    public static LocalWebServer StartWebServer(string artFolder, string shareFolder)
    {
        var server = new LocalWebServer();
        Uri art = new Uri(MainMenuPainting.PaintingOfTheWeekUrl), form = new Uri(UbbiDubbiFormUrl);
        server.ServeFolder(art.AbsolutePath, artFolder).ShareServer("/share/", shareFolder).UbbiDubbiForm(form.AbsolutePath);
        Environment.SetEnvironmentVariable("GAME_WEB_HOSTS", art.Host + "=" + server.BaseUrl + "," + form.Host + "=" + server.BaseUrl);
        Environment.SetEnvironmentVariable("IXSABEX_URL_PREFIX", server.BaseUrl + "share/");
        return server;
    }

    // Runs a component's [ContextMenu] item, as the editor's context menu does.
    public static void RunContextMenu(Component target, string item)
    {
        target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Single(m => m.GetCustomAttributes<ContextMenu>().Any(a => a.menuItem == item)).Invoke(target, null);
    }

    // The main menu's painting of the week: the canvas mesh with its material and cloth texture, the author, message and link.
    public static MainMenuPainting MainMenuPaintingScene()
    {
        GameScenes.MainCamera();
        var canvas = new GameObject("MenuCanvas", typeof(Canvas));
        var cloth = new Texture2D(48, 64);
        return new GameObject("PaintingOfTheWeek").AddComponent<MainMenuPainting>()
            .Set("canvasMat", new Material(Shader.Find("Standard")) { mainTexture = cloth })
            .Set("canvasTex", cloth)
            .Set("authorText", canvas.Add<Text>("Author"))
            .Set("artButton", canvas.Add<Button>("ArtButton"))
            .Set("artText", canvas.Add<Text>("ArtText"));
    }

    // The painting inspector's WeChat share: the request, the panel (painting, QR code, success and failure) and the
    // uploading notice; the wraps frame the picture with a 57-pixel banner below it.
    public static IxsaBex.QRCodeShare QRCodeSharePrefab(Texture2D wrapPortrait, Texture2D wrapLandscape) => Host.Prefab(() =>
    {
        var root = new GameObject("QRCodeShare", typeof(RectTransform));
        var panel = root.Child("WechatPanel", typeof(RectTransform)).Inactive();
        return root.AddComponent<IxsaBex.QRCodeShare>()
            .Set("imageWrap", wrapPortrait).Set("imageWrapLandscape", wrapLandscape)
            .Set("request", root.AddComponent<IxsaBex.SharePictureRequest>())
            .Set("uploading", root.Child("Uploading").Inactive())
            .Set("panel", panel.AddComponent<IxsaBex.WechatPanel>().Set("painting", panel.Add<RawImage>("Painting"))
                .Set("qrCode", panel.Add<RawImage>("QRCode")).Set("success", panel.Child("Success")).Set("failure", panel.Child("Failure")));
    });

    // The painting inspector's Twitter parts: the setup window (Get Code, PIN, Apply, Close) opening the painting sharer,
    // and the settings' disconnect button, visibility checkbox and the tweet button that HideIfNoTwitter hides.
    public static GameObject TwitterPrefab() => Host.Prefab(() =>
    {
        var root = new GameObject("Twitter", typeof(RectTransform));
        var sharer = root.Child("Sharer", typeof(RectTransform)).Inactive();
        var panel = sharer.Child("Panel", typeof(RectTransform));
        ((RectTransform)panel.transform).sizeDelta = new Vector2(400, 300);
        var input = panel.Add<InputField>("Text");
        ((RectTransform)input.transform).sizeDelta = new Vector2(380, 120);
        sharer.AddComponent<TwitterPaintingSharer>().Set("input", input).Set("paintingNameInput", root.Add<InputField>("PaintingName"))
            .Set("paintingImage", panel.Add<RawImage>("Painting")).Set("closeButton", panel.Add<Button>("Close"))
            .Set("tweetButton", panel.Add<Button>("Tweet")).Set("panel", panel.transform);
        var window = root.Child("Setup", typeof(RectTransform)).Inactive();
        window.AddComponent<TwitterSetupWindow>().Set("getCodeButton", window.Add<Button>("GetCode")).Set("applyButton", window.Add<Button>("Apply"))
            .Set("closeButton", window.Add<Button>("Close")).Set("codeInput", window.Add<InputField>("Pin")).Set("sharer", sharer.GetComponent<TwitterPaintingSharer>());
        var settings = root.Child("Settings", typeof(RectTransform)).Inactive();
        settings.Add<TwitterDisconnectButton>("Disconnect");
        settings.Add<TwitterVisibilityCheckbox>("TwitterVisible");
        var buttons = root.Child("InspectorButtons", typeof(RectTransform)).Inactive();
        buttons.AddComponent<HideIfNoTwitter>().Set("objects", new[] { buttons.Child("TweetButton", typeof(Button)) });
        return root;
    });

    // A "visit our website" button (its persistent call passes the address) and the Greenlight button.
    public static Button[] WebsiteButtonsScene(string address)
    {
        var canvas = new GameObject("Canvas", typeof(Canvas));
        var opener = canvas.AddComponent<WebsiteOpener>().Set("source", address);
        var website = canvas.Add<Button>("Website");
        website.onClick.AddListener(() => opener.OpenWebsite(address));
        var greenlight = canvas.Add<GreenlightWebsiteOpener>("Greenlight");
        return new[] { website, greenlight.gameObject.Button("GreenlightButton", greenlight, "OpenWebsite") };
    }
}
