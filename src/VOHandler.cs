using UnityEngine;

/// <summary>
/// Plays the voice-over lines, one at a time: a new line stops the one before it.
/// </summary>
public class VOHandler : MonoSingleton<VOHandler>
{
    private string currentLine = null;

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// The chosen character's line as a round starts.
    /// </summary>
    public void VOStartGame(CharacterData character)
    {
        Play("VO_StartGame_" + character.identifier);
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// The line as the movie menu opens.
    /// </summary>
    public void MoreBatman()
    {
        Play("VO_MovieMenu");
    }

    //-----------------------------------------------------------------------------------

    public void VOTitleScreem()
    {
        Play("VO_TitleScreen");
    }

    //-----------------------------------------------------------------------------------

    public void CostumeSelect()
    {
        Play("VO_CostumeSelect");
    }

    //-----------------------------------------------------------------------------------

    private void Play(string line)
    {
        if (currentLine != null)
        {
            AudioController.Stop(currentLine);
        }
        currentLine = line;
        AudioController.Play(line);
    }
}
