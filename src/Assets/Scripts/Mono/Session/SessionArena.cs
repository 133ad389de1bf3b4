/*
 * Holds the scene references for a game session's arena and drives its board tiles and camera.
 * Awake places the camera for the screen's aspect ratio and stores that pose as the home to return
 * to. Zoom and Unzoom tween the camera with iTween between a given pose and that home, and record
 * whether it is zoomed. The tile methods forward to GroundTile, either for every tile or for one
 * tile picked by index. When Zoom gets a GraphicEvent, the position tween calls ZoomEnded on this
 * object, so the event is marked done once the camera arrives.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Mono.Common;
using UnityEngine;

namespace Assets.Scripts.Mono.Session
{
  public class SessionArena : MonoBehaviour
  {
    public Camera MainCamera { get { return _camera; } }

    public Transform PlayerRoot { get { return _playerRoot; } }

    public Transform OpponentRoot { get { return _opponentRoot; } }

    public List<GroundTile> BoardTiles { get { return _boardTiles; } }

    public GameObject FightPanel { get { return _fightPanel; } }

    public GameObject PlayerTurnPanel { get { return _playerTurnPanel; } }

    /// <summary>
    /// This flag changes as soon as a zoom or unzoom starts, not when its tween finishes.
    /// </summary>
    public bool IsCameraZoomed { get { return _isCameraZoomed; } }

    #region MonoBehaviour callbacks

    void Awake()
    {
      InitArenaCameraPosition();
      _isCameraZoomed = false;
    }

    #endregion

    #region Public methods

    public void SetArenaEnvironment(GameObject arena)
    {
      arena.transform.SetParentAsOrigin(_arenaEnvironmentRoot);
      // The arena is parented first, then its child lights lose shadows only when the quality
      // check says shadows are unsupported.
      if ( !QualityUtils.SupportsShadows() )
      {
        Light[] lights = arena.GetComponentsInChildren<Light>();
        foreach (Light light in lights)
        {
          if ( light.shadows != LightShadows.None )
          {
            light.shadows = LightShadows.None;
          }
        }
      }
    }

    public void UnlightTiles(float alpha)
    {
      foreach (GroundTile tile in _boardTiles)
      {
        tile.Unlight(alpha);
      }
    }

    public void HideRangeTiles()
    {
      foreach (GroundTile tile in _boardTiles)
      {
        tile.HideRange();
      }
    }

    /// <summary>
    /// The flag picks one of two GroundTile calls, applied the same way to every tile.
    /// </summary>
    public void EnableTilesInteractions(bool on)
    {
      foreach (GroundTile tile in _boardTiles)
      {
        if ( on )
        {
          tile.ReleaseLockedInteraction();
        }
        else
        {
          tile.DisableInteractionPermanently();
        }
      }
    }

    public void HideBoardTiles()
    {
      foreach (GroundTile tile in _boardTiles)
      {
        tile.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// The index goes straight into the _boardTiles list, so an index outside the list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void OnPlayerEnterTile(int tileIdx, bool local)
    {
      _boardTiles[tileIdx].OnPlayerEnter(local);
    }

    public void OnPlayerExitTile(int tileIdx, bool local)
    {
      _boardTiles[tileIdx].OnPlayerExit(local);
    }

    public void SetBoardTileTrapped(int tileIdx, bool local)
    {
      _boardTiles[tileIdx].SetTrapped(local);
    }

    public void MakeTrapVanishFromBoardTile(int tileIdx)
    {
      _boardTiles[tileIdx].MakeTrapVanish();
    }

    public void MakeTrapFromBoardTileExplode(int tileIdx)
    {
      _boardTiles[tileIdx].MakeTrapExplode();
    }

    public void Zoom(Vector3 cameraPosition, Vector3 cameraEuler)
    {
      Zoom(cameraPosition, cameraEuler, null);
    }

    public void Zoom(Vector3 cameraPosition, Vector3 cameraEuler, GraphicEvent graphicEvent)
    {
      SoundManager.Instance.PlaySound(GameSound.GameSessionZoomIn);
      StartCameraMoveTo(cameraPosition, cameraEuler, graphicEvent);
      _isCameraZoomed = true;
    }

    public void Unzoom()
    {
      SoundManager.Instance.PlaySound(GameSound.GameSessionZoomOut);
      // Returns to the pose captured in InitArenaCameraPosition, with no GraphicEvent, so no
      // completion callback is set.
      StartCameraMoveTo(_cameraInitialPosition, _cameraInitialEuler, null);
      _isCameraZoomed = false;
    }

    void InitArenaCameraPosition()
    {
      // Only the position depends on aspect ratio; the rotation stays as set in the scene and is
      // captured as the home rotation.
      _camera.transform.position = ScreenUtils.Is169OrAlmost ? _cameraPos16_9 : _cameraPos4_3;
      _cameraInitialPosition = _camera.transform.position;
      _cameraInitialEuler = _camera.transform.eulerAngles;
    }

    #endregion

    #region Private methods

    void StartCameraMoveTo(Vector3 cameraPosition, Vector3 cameraEuler, GraphicEvent graphicEvent)
    {
      // Both tweens use the same duration, so rotation and movement end together; only the
      // position tween carries the callback.
      Hashtable rotationParams = iTween.Hash("rotation", cameraEuler, "time", _cameraZoomDuration);
      Hashtable positionParams = iTween.Hash("position", cameraPosition, "time", _cameraZoomDuration);
      if ( graphicEvent != null )
      {
        // iTween calls the named method by message on oncompletetarget, so ZoomEnded must keep its
        // name and its single GraphicEvent parameter.
        positionParams.Add("oncomplete", "ZoomEnded");
        positionParams.Add("oncompletetarget", gameObject);
        positionParams.Add("oncompleteparams", graphicEvent);
      }
      iTween.RotateTo(_camera.gameObject, rotationParams);
      iTween.MoveTo(_camera.gameObject, positionParams);
    }

    /// <summary>
    /// Reached only through the iTween oncomplete callback set in StartCameraMoveTo.
    /// </summary>
    void ZoomEnded(GraphicEvent graphicEvent)
    {
      graphicEvent.OnEventDone();
    }

    #endregion

    #region Editor Bindings

    [SerializeField] List<GroundTile> _boardTiles = new List<GroundTile>();
    [SerializeField] Transform _arenaEnvironmentRoot;
    [SerializeField] Camera _camera;
    [SerializeField] Transform _playerRoot;
    [SerializeField] Transform _opponentRoot;
    [SerializeField] GameObject _fightPanel;
    [SerializeField] GameObject _playerTurnPanel;
    [SerializeField] float _cameraZoomDuration;
    [SerializeField] Vector3 _cameraPos4_3 = Vector3.zero;
    [SerializeField] Vector3 _cameraPos16_9 = Vector3.zero;
    /// <summary>
    /// Set once in Awake and used as Unzoom's target.
    /// </summary>
    Vector3 _cameraInitialPosition;
    Vector3 _cameraInitialEuler;
    bool _isCameraZoomed;

    #endregion
  }
}
