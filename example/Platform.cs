// Builders for the platform and sharing jobs (J36-J41): the web server stand-in pointed at by the game's addresses, and
// the main menu's painting of the week and website buttons.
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

    // The web services as the game runs with them: the painting of the week from the art that ships beside the server
    // (stubs/WebServer/art), shared pictures kept under the save folder.
    public static LocalWebServer StartGameServices() =>
        StartWebServer(System.IO.Path.Combine(AppContext.BaseDirectory, "WebServer", "art"), System.IO.Path.Combine(Host.PersistentDataPath, "shared"));

    // Runs a component's [ContextMenu] item, as the editor's context menu does.
    public static void RunContextMenu(Component target, string item)
    {
        target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Single(m => m.GetCustomAttributes<ContextMenu>().Any(a => a.menuItem == item)).Invoke(target, null);
    }

    // The main menu's painting of the week: the canvas mesh with its material and cloth texture, the author, message and link.
    public static MainMenuPainting PaintingOfTheWeek(GameObject menu)
    {
        var cloth = new Texture2D(48, 64);
        var texts = menu.Child("PaintingOfTheWeek", typeof(RectTransform));
        return new GameObject("PaintingOfTheWeek").AddComponent<MainMenuPainting>()
            .Set("canvasMat", new Material(Shader.Find("Standard")) { mainTexture = cloth })
            .Set("canvasTex", cloth)
            .Set("authorText", texts.Add<Text>("Author"))
            .Set("artButton", texts.Add<Button>("ArtButton"))
            .Set("artText", texts.Add<Text>("ArtText"));
    }

    // The "visit our website" button (its persistent call passes the address) and the Greenlight button.
    public static void WebsiteButtons(GameObject menu, string address)
    {
        var links = menu.Child("Links", typeof(RectTransform));
        var website = links.Add<Button>("Website");
        var opener = website.gameObject.AddComponent<WebsiteOpener>().Set("source", address);
        website.onClick.AddListener(() => opener.OpenWebsite(address));
        var greenlight = links.Add<GreenlightWebsiteOpener>("Greenlight");
        greenlight.gameObject.AddComponent<Button>().onClick.AddListener(greenlight.OpenWebsite);
    }
}
