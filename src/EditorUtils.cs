using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public static class EditorUtils
{
    /// <summary>
    /// GameObject tags are custom tags WITHIN { } brackets. Supports multiple tags separated with ;
    /// This searches them ALL in all parent objects.
    /// </summary>
    public static string[] GetAllTagsUpward( Transform node )
    {
        // Order is child first, then each parent; within one name, tags are reversed before
        // adding.
        var foundTags = new List<string>();
        var transform = node;
        while ( transform != null )
        {
            string nm = transform.gameObject.name;
            // A name with both { } and [ ] contributes both sets, braces first.
            if ( nm.Contains( "{" ) && nm.Contains( "}" ) )
            {
                // Example: "{a;b}" adds "b" then "a".
                List<string> tags = new List<string>( LangUtils.ExtractSubtringInBrackets( nm, "{", "}" ).Split( ';' ) );
                tags.Reverse();//from parent to child, as from specific to general
                LangUtils.AddArray( foundTags, tags.ToArray() );
            }

            if ( nm.Contains( "[" ) && nm.Contains( "]" ) )
            {
                List<string> tags = new List<string>( LangUtils.ExtractSubtringInBrackets( nm, "[", "]" ).Split( ';' ) );
                tags.Reverse();//from parent to child, as from specific to general
                LangUtils.AddArray( foundTags, tags.ToArray() );
            }
            transform = transform.parent;
        }
        return foundTags.ToArray();
    }

    /// <summary>
    /// GameObject tags are custom tags WITHIN { } brackets. Supports multiple tags separated with ;
    /// This searches them for the nearest parent. So, for example
    /// {important3}
    ///    |() Transform
    ///        |() Transform
    ///            |{important2:important with spaces;important1;important0} Object ( this one )
    ///                |() Transform
    /// This function will return "{important2:important with spaces;important1;important0}"
    /// </summary>
    public static string[] GetNearestTagsUpward( Transform node )
    {
        // Stops at the first object, starting with this one, whose name has { } or [ ]; braces win
        // over brackets on the same name.
        var foundTags = new List<string>();
        var transform = node;
        while ( transform != null )
        {
            string nm = transform.gameObject.name;
            if ( nm.Contains( "{" ) && nm.Contains( "}" ) )
            {
                // Unlike GetAllTagsUpward, order is kept as written.
                LangUtils.AddArray( foundTags, LangUtils.ExtractSubtringInBrackets( nm, "{", "}" ).Split( ';' ) );
                break;
            }

            if ( nm.Contains( "[" ) && nm.Contains( "]" ) )
            {
                LangUtils.AddArray( foundTags, LangUtils.ExtractSubtringInBrackets( nm, "[", "]" ).Split( ';' ) );
                break;
            }

            transform = transform.parent;
        }
        return foundTags.ToArray();
    }

    /// <summary>
    /// Joins with ";" so the result reads back in the same tag syntax; empty when no tags.
    /// </summary>
    public static string GetAllTagsUpwardJoined( Transform node )
    {
        string[] tags = GetAllTagsUpward( node );
        //do we have any?
        if ( tags.Length == 0 )
        {
            return string.Empty;
        }

        //if we have just 1 entry, return it straightaway
        if ( tags.Length == 1 )
        {
            return tags[0];
        }

        //if we have multiple -> return them joined
        StringBuilder sb = new StringBuilder( tags[0] );
        for ( var i = 1; i < tags.Length; i++ )
        {
            sb.Append( ";" );
            sb.Append( tags[i] );
        }

        return sb.ToString();
    }

    /// <summary>
    /// Joins with ", " for display, unlike the ";" of GetAllTagsUpwardJoined.
    /// </summary>
    public static string GetNearestTagsUpwardJoined( Transform node )
    {
        string[] tags = GetNearestTagsUpward( node );
        //do we have any?
        if ( tags.Length == 0 )
        {
            return string.Empty;
        }

        //if we have just 1 entry, return it straightaway
        if ( tags.Length == 1 )
        {
            return tags[0];
        }

        //if we have multiple -> return them joined
        StringBuilder sb = new StringBuilder( tags[0] );
        for ( var i = 1; i < tags.Length; i++ )
        {
            sb.Append( ", " );
            sb.Append( tags[i] );
        }

        return sb.ToString();
    }

    /// <summary>
    /// Starts at the parent, so this object's own [ ] id is never its outer id; empty if none
    /// found.
    /// </summary>
    public static string GetOutterEntityId( Transform node )
    {
        var transform = node.parent;
        while ( transform != null )
        {
            string nm = transform.gameObject.name;

            if ( nm.Contains( "[" ) && nm.Contains( "]" ) )
            {
                string val = LangUtils.ExtractSubtringInBrackets( nm, "[", "]" );
                return val;
            }
            transform = transform.parent;
        }

        return string.Empty;
    }
}
