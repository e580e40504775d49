/*
 * Shows a fixed sequence of tutorial pages on a background sprite. Start loads the first page's
 * texture from Resources under UI/Textures. Each press of the background button advances to the
 * next mapped page, or raises TutorialFinished once the index passes the last key.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class TutorialScreen : MonoBehaviour {
    private int _currentScreenNum;
     
    //mapping tutorial to background num
    private Dictionary<int, string> _textureNames = new Dictionary<int, string>();

    //events
    public event Action TutorialFinished;

    private void Start() {
        _textureNames[0] = "Tutorial0";
        _textureNames[1] = "Tutorial1";
        _textureNames[2] = "Tutorial2";
        _textureNames[3] = "Tutorial3";
        
        //setting default uv coordinates
        UnityUtils.FindChild( gameObject, "Background" ).GetComponent<SimpleSprite>().
            SetUVs( new Rect( 0, 0, 1, 1 ) );

        // _currentScreenNum is still 0 here, so the first page shown is Tutorial0.
        SetTexture( "UI/Textures/" + _textureNames[_currentScreenNum] );

        UnityUtils.FindChild( gameObject, "BackgroundButton" )
            .GetComponent<ButtonProcessor>().OnButtonPressed += ButtonPressed;
    }

    private void SetTexture( string path ) {
        Texture2D texture = Resources.Load( path ) as Texture2D;

        UnityUtils.FindChild( gameObject, "Background" ).GetComponent<SimpleSprite>().
            SetTexture( texture );
    }

    private void ButtonPressed() {
        _currentScreenNum++;

        // Example: the fourth press makes the index 4, which has no entry, so the tutorial ends
        // instead of loading a texture.
        if ( _textureNames.ContainsKey( _currentScreenNum ) ) {
            SetTexture( "UI/Textures/" + _textureNames[_currentScreenNum] );
        }
        else {
            LangUtils.InvokeEvent( TutorialFinished );
        }
    }
}
