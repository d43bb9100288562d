/*
 * Runs a PIN-based login through the Twitter.API coroutines and posts messages with the saved
 * tokens. GetCode fetches a request token, keeps it and opens the authorization page. The player
 * then passes the PIN to SetCode, which trades it, together with that token, for an access token.
 * A successful exchange is written to four PlayerPrefs keys, so Start can rebuild the access token
 * on later runs without a new login. PostTweet and PostTweetWithImage send with whatever
 * accessTokenResponse holds, and ClearPrefsData wipes both the keys and that token.
 */
using UnityEngine;

public class TwitterIntegration : MonoSingleton<TwitterIntegration>
{
	// We store the Twitter user info into PlayerPrefs after a successful login to skip the login process on later plays
	private const string PLAYER_PREFS_TWITTER_USER_ID           = "TwitterUserID";
	private const string PLAYER_PREFS_TWITTER_USER_SCREEN_NAME  = "TwitterUserScreenName";
	private const string PLAYER_PREFS_TWITTER_USER_TOKEN        = "TwitterUserToken";
	private const string PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET = "TwitterUserTokenSecret";

	public const string consumerKey    = "YOUR_CONSUMER_KEY";
	public const string consumerSecret = "YOUR_CONSUMER_SECRET";

	/// <summary>
	/// Only a successful GetCode sets this. SetCode reads its Token, and reports failure while it
	/// is still null.
	/// </summary>
	private Twitter.RequestTokenResponse requestTokenResponse = null;
	/// <summary>
	/// Filled by a successful SetCode or from PlayerPrefs at Start, and null again after
	/// ClearPrefsData.
	/// </summary>
	private Twitter.AccessTokenResponse  accessTokenResponse  = null;

	// A flag that is turned on after a successful login
	public bool isConnected { get; private set; } = false;
	
	public static string TwitterScreenName
	{
		// Read straight from PlayerPrefs, so it is an empty string when nothing has been stored.
		get => PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME);
		set
		{
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME, value);
			PlayerPrefs.Save();
		} 
	}

	/// <summary>
	/// Stored as an int under "TwitterHidden": 1 when visible, 0 when hidden. A missing key reads
	/// as 1, so the button shows by default.
	/// </summary>
	public static bool TwitterButtonVisible
	{
		get => PlayerPrefs.GetInt("TwitterHidden",1)!=0;
		set => PlayerPrefs.SetInt("TwitterHidden",value?1:0);
	}
	
	// Before booting up the app, check if already logged in from the previous app session
	private void Start()
	{
		// All four keys must exist to count as connected, and a partial set leaves isConnected
		// false.
		isConnected = PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_ID) &&
		   PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME) &&
		   PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_TOKEN) &&
		   PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);
		if(isConnected)
		{
			LoadTwitterUserInfo();
		}
	}

	// 登録したコードを書き換えて再度PINコードを認証するための関数
	public void SetCode(string code, Twitter.AccessTokenCallback onComplete )
	{
	// Sends the request token saved by GetCode together with the PIN. The local handler stores the
	// result before the caller's onComplete runs. Without a fetched code it fails at once.
	if (requestTokenResponse == null)
	{
		onComplete?.Invoke(false, null);
		return;
	}
	StartCoroutine(Twitter.API.GetAccessToken(consumerKey, consumerSecret, requestTokenResponse.Token, code,
	    (bool success, Twitter.AccessTokenResponse response) => 
	    { 
			OnAccessTokenCallback(success, response); 
			onComplete?.Invoke(success,response);
		}));
	}
	
	// 登録したコードを取得するための関数
	public void GetCode()
	{
		// On success OnRequestTokenCallback keeps the token and opens the authorization page.
		StartCoroutine(Twitter.API.GetRequestToken(consumerKey, consumerSecret, OnRequestTokenCallback));
	}

	// Post a tweet
	public void PostTweet(string text, Twitter.PostTweetCallback onComplete)
	{
		// Sends with the current accessTokenResponse, which comes either from SetCode or from the
		// saved prefs.
		StartCoroutine(Twitter.API.PostTweet(text, consumerKey, consumerSecret, accessTokenResponse, onComplete));
	}

	// Post a tweet with an image
	public void PostTweetWithImage(string text, Texture2D image, Twitter.PostTweetCallback onComplete)
	{
		StartCoroutine(Twitter.API.PostTweetWithImage(text, image, consumerKey, consumerSecret, accessTokenResponse,
		    onComplete));
	}

	// Callback invoked by GetAccessToken
	private void OnAccessTokenCallback(bool success, Twitter.AccessTokenResponse response)
	{
		if (success)
		{
			print( "OnAccessTokenCallback - succeeded" +
			      "\n    UserId : " + response.UserId +
			      "\n    ScreenName : " + response.ScreenName);

			// Preserve received tokens
			accessTokenResponse = response;

			// Save the information in PlayerPrefs, so skip the login process from the next play
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_ID, response.UserId);
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME, response.ScreenName);
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN, response.Token);
			PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET, response.TokenSecret);
			// Save writes the four values now rather than waiting for the app to quit.
			PlayerPrefs.Save();

			// Can tweet from the next process
			isConnected = true;

		}
		else
		{ 
			// A failed exchange changes nothing, so earlier tokens and isConnected stay as they
			// were.
			print("OnAccessTokenCallback - failed.");
		}
	}

	// Callback invoked by GetRequestToken
	private void OnRequestTokenCallback(bool success, Twitter.RequestTokenResponse response)
	{
		// On failure requestTokenResponse keeps its previous value and no page opens.
		if (success)
		{
			// Preserve received OAuth token
			requestTokenResponse = response;

			// OAuth token　をセットして認証ページを開く
			Twitter.API.OpenAuthorizationPage(response.Token);
		}
	}

	// Clear the login information of the PlayerPrefs
	public void ClearPrefsData()
	{
		// Only the four login keys are removed, and the TwitterHidden visibility setting stays.
		PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_ID);
		PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME);
		PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_TOKEN);
		PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);

		// Also drops the in-memory token, so later posts cannot pick up the cleared login.
		accessTokenResponse = null;
		isConnected = false;

	}

	/// <summary>
	/// True if any one key remains, unlike Start, which needs all four, so a partly cleared set
	/// still enables the disconnect button.
	/// </summary>
	public bool hasPrefsData => PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_ID) ||
	                            PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME) ||
	                            PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_TOKEN) ||
	                            PlayerPrefs.HasKey(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);

	// Load the login information from PlayerPrefs
	private void LoadTwitterUserInfo()
	{
		// Rebuilds the access token from the four stored strings, and missing keys read as empty
		// strings.
		accessTokenResponse = new Twitter.AccessTokenResponse();

		accessTokenResponse.UserId = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_ID);
		accessTokenResponse.ScreenName = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME);
		accessTokenResponse.Token = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN);
		accessTokenResponse.TokenSecret = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);
		
		// Can tweet from the next process
		if(!string.IsNullOrEmpty(accessTokenResponse.Token) &&
		   !string.IsNullOrEmpty(accessTokenResponse.ScreenName) &&
		   !string.IsNullOrEmpty(accessTokenResponse.Token) && 
		   !string.IsNullOrEmpty(accessTokenResponse.TokenSecret))
		{
			print("LoadTwitterUserInfo - succeeded" + "\n    ScreenName : " + accessTokenResponse.ScreenName);

			// Can tweet from the next process
			isConnected = true;
		}
	}
	
	/// <summary>
	/// Runs once at startup. Restoring the saved login is left to Start.
	/// </summary>
	[RuntimeInitializeOnLoadMethod]
    private static void Init()
    {
		Debug.Log(Instance.isConnected);
		Load();
	}
}
