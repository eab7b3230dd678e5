/*
 * Lazily creates a single shared holder on first access to Instance, whose scene manager is loaded
 * from the "DemoConfig" configuration with level progress keyed by that configuration's name.
 */
using UnityEngine;

public class GameEnvironment {

	private static GameEnvironment instance;
	private SMSceneManager sceneManger;
	
	private GameEnvironment ()
	{
		sceneManger = new SMSceneManager (SMSceneConfigurationLoader.LoadActiveConfiguration ("DemoConfig"));
		sceneManger.LevelProgress = new SMLevelProgress (sceneManger.ConfigurationName);
	}
	
	public static GameEnvironment Instance {
		get {
			if (instance == null) {
				instance = new GameEnvironment ();
			}
			
			return instance;
		}
	}
	
	public SMSceneManager SceneManger {
		get {
			return sceneManger;
		}
	}
}
