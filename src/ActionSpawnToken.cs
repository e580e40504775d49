using UnityEngine;

/// <summary>
/// Creates the token
/// and binds it to the Level. 
/// </summary>
public class ActionSpawnToken : GameAction
{
    private Token _token = null;

    public ActionSpawnToken(Token token)
    {
        _token = token;
    }

    public override void Start()
    {
        // Finishes in the same frame; the token must be non-null.
        _token.BindToScene();
        Finish();
    }
}
