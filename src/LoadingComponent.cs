using UnityEngine;

/// <summary>
/// The loading object's script: ApplicationManager sets levelName, then sends LoadNextLevel.
/// </summary>
public class LoadingComponent : MonoBehaviour
{
    public string levelName;

    void LoadNextLevel()
    {
        Application.LoadLevel(levelName);
    }
}
