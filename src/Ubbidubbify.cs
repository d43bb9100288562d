/*
 * An editor helper, run from the component's context menu, that rewrites quoted strings inside
 * function calls of a script file under StreamingAssets/CES/pi-to. DoRobber works in place,
 * putting "o" and a copy after every listed lowercase consonant. DoFetch instead starts a
 * coroutine that sends each string in turn to a remote web form and waits for the reply. It pulls
 * the converted text out of the returned HTML and writes it in place of the original. Both
 * overwrite the file they read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Just Google "Ubbidibb" :)
/// </summary>
public class Ubbidubbify : MonoBehaviour {

	/// <summary>
	/// Holds the text parsed by the latest Translate call; TranslateFile reads it right after
	/// waiting on that call, and it keeps the string sent unless the reply contains the marker.
	/// </summary>
	string output;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// A file name joined to the folder path, not a full path.
	/// </summary>
	public string scriptName = "Expressionist_Andy.lua";

    [ContextMenu( "Robberspeak" )]
    public void DoRobber( )
    {
        string path = Application.dataPath + "/StreamingAssets/CES/pi-to/" + scriptName;
        string text = File.ReadAllText( path );

        List<Coroutine> fetchTasks = new List<Coroutine>();

        string translated = "";

        // After every '(' the text up to the next ',' and then up to the next '{' is copied
        // unchanged; characters are then copied until ')', and each quoted string met on the way
        // is rewritten, while text outside these spans is copied as is.
        using( CharEnumerator script = text.GetEnumerator() )
        {
            while( script.MoveNext() )
            {
                translated += script.Current;
                // Only translate text calls
                if( script.Current == '(' )
                {
                    // more is false once the text has ended, where there is no Current to copy.
                    bool more;
                    while( ( more = script.MoveNext() ) && script.Current != ',' )
                        translated += script.Current;

                    if( more ) translated += script.Current;

                    while( ( more = script.MoveNext() ) && script.Current != '{' )
                        translated += script.Current;

                    if( more ) translated += script.Current;

                    bool proc = true;
                    while( proc && script.MoveNext() )
                    {
                        translated += script.Current;
                        switch( script.Current )
                        {
                            case '"':
                                string subtext = "";
                                while( script.MoveNext() && script.Current != '"' )
                                {
                                    subtext += script.Current;
                                    // Only the lowercase consonants listed are doubled, so "hej"
                                    // becomes "hohejoj" while vowels and uppercase letters stay
                                    // single.
                                    if( new[] { 'b', 'c', 'd', 'f', 'g', 'h', 'j', 'k', 'l', 'm', 'n', 'p', 'q', 'r', 's', 't', 'v', 'x', 'z' }.Contains( script.Current ) )
                                        subtext += "o" + script.Current;
                                }
                                // The opening quote was already added before the switch, so only
                                // the closing quote is appended here.
                                translated += subtext + "\"";
                                break;
                            case ')':
                                proc = false;
                                break;
                        }
                    }
                }
            }
        }
        File.WriteAllText( path, translated );
    }

    [ContextMenu("Ubidubi")]
    public void DoFetch()
    {
        string path = Application.dataPath + "/StreamingAssets/CES/pi-to/" + scriptName;

        StartCoroutine( TranslateFile( path ) );
    }


    private IEnumerator TranslateFile( string path )
    {
        string text = File.ReadAllText( path );

        List<Coroutine> fetchTasks = new List<Coroutine>();

        string translated = "";

        using( CharEnumerator script = text.GetEnumerator() )
        {
            while( script.MoveNext() )
            {
                translated += script.Current;
                // Only translate text calls
                if( script.Current == '(' )
                {
                    // more is false once the text has ended, where there is no Current to copy.
                    bool more;
                    while( ( more = script.MoveNext() ) && script.Current != ',' )
                    {
                        translated += script.Current;
                    }
                    if( more ) translated += script.Current;

                    while( ( more = script.MoveNext() ) && script.Current != '{' )
                    {
                        translated += script.Current;
                    }
                    if( more ) translated += script.Current;

                    bool proc = true;
                    // Read the arguments passed to the function call
                    while( proc && script.MoveNext() )
                    {
                        translated += script.Current;
                        switch( script.Current )
                        {
                            case '"':
                                string subtext = "";
                                while( script.MoveNext() && script.Current != '"' )
                                {
                                    subtext += script.Current;
                                }
                                // Waits for the request to finish before going on, so strings are
                                // sent one after another.
                                yield return StartCoroutine( Translate( subtext ) );
                                translated += this.output + "\"";
                                break;
                            case ')':
                                proc = false;
                                break;
                        }
                    }
                }
            }
        }
        File.WriteAllText( path, translated );
    }

    IEnumerator Translate (string text)
    {
        // A failed request or a reply without the marker leaves the string as it was.
        output = text;
        WWWForm form = new WWWForm();
        form.AddField("text", text);
        form.AddField("into.x", 49);
        form.AddField("into.y", 23);
        using( WWW request = new WWW(
                "http://pbskids.org/cgi-registry/zoom/ubbidubbi.cgi",
                form
            ) )
        {
            yield return request;
            // The reply must contain this marker exactly; the converted text is taken from just
            // after it up to the next '<'.
            string marker = "<textarea name=\"text\" rows=\"9\" cols=\"45\" wrap=\"virtual\" class=\"bgltgrn\" style=\"width:290px;\">";
            using( CharEnumerator response = request.text.GetEnumerator() )
            {
                while( response.MoveNext() )
                {
                    bool found = true;
                    using( CharEnumerator search = marker.GetEnumerator() )
                    {
                        // Compares the reply character by character against the marker, advancing
                        // the reply on each match; a mismatch leaves the reply advanced past the
                        // compared characters, so scanning resumes there.
                        while( found && search.MoveNext() )
                        {
                            if( response.Current == search.Current )
                                response.MoveNext();
                            else
                                found = false;
                        }
                    }
                    if( found )
                    {
                        string str = response.Current.ToString();
                        while( response.MoveNext() && response.Current != '<' )
                            str += response.Current;
                        Debug.Log( str );
                        output = str;
                    }
                }
            }
        }
    }
}
