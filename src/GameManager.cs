/*
 * Runs a game stage. SetStage loads the stage prefab named by GameData's continue point together
 * with the character, and must come first because the other methods use the survivor and scene it
 * stores. StartStage makes the survivor appear; ClearStage, or GameOver after
 * Tool.Waitamoment(2f), hands control back to the GameScene. Button and keyboard input go through
 * StartMove/StopMove and StartAction/StopAction, which track the active codes so a repeated press
 * is ignored. The class also forwards match, pop-up and breath updates to the scene, and moves the
 * camera transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : Context
{
    public ButtonManager btnMgr;
    private GameScene gameScene;
    public GameObject map;
    private Survivor survivor;

    private GameObject stage;
    public GameObject gameOver;
    private Transform cam;

    /// <summary>
    /// Move and action codes from Context. curMoveType and curActionType hold the codes in effect,
    /// or ACTION_STAND (0) when there are none.
    /// </summary>
    private int curMoveType;
    private int nextMoveType;
    private int curActionType;
    private int nextActionType;

    private Vector3 newLocalPos;

    private void Awake()
    {
        Application.targetFrameRate = 30;
        // Its own transform is the one that UpdatePositionCamera and InitializeCameraPosition
        // move.
        cam = transform;
    }

    public void SetStage(GameScene scene)
    {
        this.gameScene = scene;

        // Resources.Load로 가져온 프리팹의 SpriteRenderer는 업데이트가 느려서 움직이는 오류가 있음
        stage = Instantiate(Resources.Load(Singleton<GameData>.Instance.GetContinueStage())) as GameObject;
        // The stage prefab and the character are both placed under map.
        stage.transform.SetParent(map.transform);

        StartPoint startPoint = stage.GetComponentInChildren<StartPoint>();

        GameObject obj = Instantiate(Resources.Load("Character")) as GameObject;
        obj.transform.SetParent(map.transform);

        survivor = obj.GetComponent<Survivor>();
        // The survivor receives the start point here, before the next line deactivates it.
        survivor.SetManager(this, stage, startPoint);

        startPoint.gameObject.SetActive(false);
    }

    public void StartStage()
    {
        survivor.Appear();
    }

    public void ClearStage()
    {
        gameScene.Clear();
    }

    public void GameOver()
    {
        gameOver.SetActive(true);

        // Started by name, so StopCoroutine("Restart") can cancel it.
        StartCoroutine("Restart");
    }

    IEnumerator Restart()
    {
        yield return StartCoroutine(Tool.Waitamoment(2f));
        // A game over ends through the same gameScene.Clear call as a stage clear.
        gameScene.Clear();
    }

    /// <summary>
    /// An unrecognised name leaves nextMoveType at its previous value. Survivor.Move runs only on a
    /// change, so pressing the direction already in effect again does nothing.
    /// </summary>
    public void StartMove(string type)
    {
        switch (type)
        {
            case "Left":
                nextMoveType = ACTION_MOVE_LEFT;
                // Sprite indices 1 to 4 light the pad for Left, Right, Up and Down.
                btnMgr.Direction(1);
                break;
            case "Right":
                nextMoveType = ACTION_MOVE_RIGHT;
                btnMgr.Direction(2);
                break;
            case "Up":
                nextMoveType = ACTION_MOVE_UP;
                btnMgr.Direction(3);
                break;
            case "Down":
                nextMoveType = ACTION_MOVE_DOWN;
                btnMgr.Direction(4);
                break;
        }

        if (nextMoveType != curMoveType)
        {
            curMoveType = nextMoveType;

            survivor.Move(curMoveType);
        }
    }

    public void StopMove(string type)
    {
        switch (type)
        {
            case "Left":
                nextMoveType = ACTION_MOVE_LEFT;
                // Every release resets the pad sprite to index 0, even when the move continues.
                btnMgr.Direction(0);
                break;
            case "Right":
                nextMoveType = ACTION_MOVE_RIGHT;
                btnMgr.Direction(0);
                break;
            case "Up":
                nextMoveType = ACTION_MOVE_UP;
                btnMgr.Direction(0);
                break;
            case "Down":
                nextMoveType = ACTION_MOVE_DOWN;
                btnMgr.Direction(0);
                break;
        }

        // Only releasing the direction in effect stops the survivor. For example, press Left, then
        // Right, then release Left: curMoveType stays ACTION_MOVE_RIGHT and the survivor keeps
        // moving while the pad shows idle.
        if (nextMoveType == curMoveType)
        {
            curMoveType = ACTION_STAND;

            survivor.Stop(nextMoveType);
        }
    }

    public void StartAction(string type)
    {
        switch (type)
        {
            case "Hold":
                nextActionType = ACTION_HOLD;
                break;
            case "Hide":
                nextActionType = ACTION_HIDE;
                break;
            case "Match":
                nextActionType = ACTION_MATCH;
                break;
        }

        // Same pattern as moves: Action(type, true) runs only for a new action.
        if (nextActionType != curActionType)
        {
            curActionType = nextActionType;

            survivor.Action(curActionType, true);
        }
    }

    public void StopAction(string type)
    {
        switch (type)
        {
            case "Hold":
                nextActionType = ACTION_HOLD;
                break;
            case "Hide":
                nextActionType = ACTION_HIDE;
                break;
            case "Match":
                nextActionType = ACTION_MATCH;
                break;
        }

        // Action(type, false) runs only when the action in effect is released; releasing any other
        // action does nothing.
        if (nextActionType == curActionType)
        {
            curActionType = ACTION_STAND;

            survivor.Action(nextActionType, false);
        }
    }

    public void SetMatchCnt()
    {
        gameScene.SetMatchCnt();
    }

    public void OpenMatchBoxPopup()
    {
        gameScene.OpenMatchBoxPopup();
    }

    public void SetBreathe(float c)
    {
        gameScene.SetBreathe(c);
    }

    /// <summary>
    /// Moves the camera opposite to the given direction. For example, xDir 1, spd 2 and a 0.033 s
    /// frame shift x by -0.066.
    /// </summary>
    public void UpdatePositionCamera(float xDir, float yDir, float spd)
    {
        float moveX = xDir * spd * Time.deltaTime;
        float moveY = yDir * spd * Time.deltaTime;

        // Logs the camera and the position left over from the previous call, on every call.
        print(cam + ", " + newLocalPos);

        newLocalPos = cam.localPosition;
        newLocalPos.x -= moveX;
        newLocalPos.y -= moveY;

        cam.localPosition = newLocalPos;
    }

    public void InitializeCameraPosition(SpriteRenderer sr)
    {
        // Offsets by half the difference between 12.8 by 6.2 and the sprite's size; a sprite 20
        // wide gives x = -3.6.
        float width = (12.8f - sr.sprite.bounds.size.x) / 2f;
        float height = (6.2f - sr.sprite.bounds.size.y) / 2f;

        cam.localPosition = new Vector3(width, height, 0f);
    }

    private void Update()
    {
        // Arrows or WASD move, Shift maps to Hold, Alt to Hide, and Z or Slash to Match. Only the
        // first matching branch runs each frame, and presses are checked before releases.
        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
        {
            StartMove("Left");
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
        {
            StartMove("Right");
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
        {
            StartMove("Up");
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
        {
            StartMove("Down");
        }
        else if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))
        {
            StartAction("Hold");
        }
        else if (Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.RightAlt))
        {
            StartAction("Hide");
        }
        else if (Input.GetKeyDown(KeyCode.Z) || Input.GetKeyDown(KeyCode.Slash))
        {
            StartAction("Match");
        }
        else if (Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.A))
        {
            StopMove("Left");
        }
        else if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.D))
        {
            StopMove("Right");
        }
        else if (Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.W))
        {
            StopMove("Up");
        }
        else if (Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.S))
        {
            StopMove("Down");
        }
        else if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift))
        {
            StopAction("Hold");
        }
        else if (Input.GetKeyUp(KeyCode.LeftAlt) || Input.GetKeyUp(KeyCode.RightAlt))
        {
            StopAction("Hide");
        }
        else if (Input.GetKeyUp(KeyCode.Z) || Input.GetKeyUp(KeyCode.Slash))
        {
            StopAction("Match");
        }
    }
}
