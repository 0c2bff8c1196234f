/*
 * Holds the level's shared state in one scene-wide instance: the current phase string, flags and
 * values that the host and tests read and set, and the trail prefab. Start puts the state machine
 * into the action phase and lets the bus move.
 */
using UnityEngine;

public class GameManager : Singleton<GameManager> {

	public StateManager stateManager = new StateManager();
	public GameStates gameStates = new GameStates();
	public Prefabs prefabs = new Prefabs();

	public bool busCanMove;
	public bool accelerating;
	public bool levelCompleted;
	// 0 drives forward, any other value reverses.
	public int currentGear;
	public float soundVolume = 1.0f;
	public float acumWheelRotation;

	void Start () {
		stateManager.SetState(gameStates.actionPhase);
		busCanMove = true;
	}
}

public class StateManager {

	string currentState;

	public string GetCurrentState () {
		return currentState;
	}

	public void SetState (string state) {
		currentState = state;
	}
}

public class GameStates {
	public string actionPhase = "actionPhase";
}

[System.Serializable]
public class Prefabs {
	public GameObject fxTrail;
}
