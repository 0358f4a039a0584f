/*
 * Stores the game scene on EndingStart and calls its EndingFinish on End, so EndingStart must run
 * first.
 */
using UnityEngine;

public class Ending : Context {

	GameScene gameScene;

	public void EndingStart(GameScene scene){
		gameScene = scene;
	}

	public void End (){
		gameScene.EndingFinish ();
	}
}
