/*
 * Turns Unity Input System callbacks into stored input values and game actions for a
 * colony-building game with a movable camera. Action-map switching lives in SetCurrentActionMap,
 * and every switch between gameplay, UI, intro, photo mode, cinematic camera and the selection
 * wheel goes through it. Callback methods either write vectors such as movementVector2 or
 * orbitVector2 into public fields for other components to read, or forward a button press to the
 * scene controllers reached through SceneReferenceController.SR. Update runs every frame and
 * rebuilds the primary ray from the mouse or the screen centre, handles right-drag panning and
 * applies edge scrolling. Initialise must run first, because it creates or fetches the
 * InputManager and registers the callbacks before enabling input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using Unity.Cloud.UserReporting.Plugin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class InputController : MonoBehaviour, InputManager.IPlayerControlsActions,
        InputManager.IInGameMenuControlsActions,
        InputManager.IConsoleSelectionWheelControlsActions,
        InputManager.IUIEventsActions,
        IInitialise, InputManager.IPhotomodeActions,
        InputManager.IIntroActions,
        InputManager.ICinematicCameraActions
{
    [Header("Input References")]
    public InputManager inputManager;

    InputActionMap previousActionMaps;
    InputActionMap currentActionMap;

    [Header("General References")]
    [SerializeField] PlayerInput playerInput;
    [SerializeField] SceneReferenceController sceneReferenceController;
    [SerializeField] ClickController clickController;
    [SerializeField] PathController pathBuilder;
    [SerializeField] public ObjectPlacement objectPlacement;
    [SerializeField] WheelSelectionController wheelSelectionController;
    [SerializeField] MenuControllerConsole menuControllerConsole;
    [SerializeField] GameController gameController;
    [SerializeField] PathController pathController;
    [SerializeField] GameIntro gameIntro;
    [SerializeField] CineMachineManager cutsceneManager;
    [SerializeField] LensController lensController;
    [SerializeField] BuildingManager buildingManager;

    [Header("Camera GameObjects")]
    [SerializeField] Camera mainCamera;

    [Header("Movement Vector2")]
    public Vector2 movementVector2;
    /// <summary>
    /// World-space drag offset on the x/z plane, written only while the right mouse button is held;
    /// it is zero on every other frame.
    /// </summary>
    public Vector2 movementVector2NoAcceleration;
    /// <summary>
    /// Screen position of the mouse on the previous right-drag frame, used as the "then" point in
    /// GetWorldMoveDelta.
    /// </summary>
    public Vector3 _lastMousePos;
    /// <summary>
    /// True from the second frame of a right-drag onward, so the first frame only records a start
    /// position and yields no movement.
    /// </summary>
    public bool rightClickMove;
    /// <summary>
    /// Set by DisableInputManager and cleared by EnableInputManager; while it is true, Update skips
    /// edge scrolling.
    /// </summary>
    [HideInInspector] public bool movementLocked;

    /// <summary>
    /// Cleared by OnMove whenever directional input is non-zero, so edge scrolling in Update does
    /// not overwrite that input.
    /// </summary>
    [HideInInspector] public bool edgeScrollingAllowed = true;
    /// <summary>
    /// Width in pixels of the screen-edge band that triggers edge scrolling.
    /// </summary>
    public float panBorderThickness = 7f;

    [Header("Orbit Vector2")]
    public Vector2 orbitVector2;

    [Header("Orbit Vector2 (Console)")]
    public Vector2 lookVector2;

    [Header("Yaw Vector2")]
    public Vector2 pitchVector2;

    [Header("Zoom Vector2")]
    public Vector2 cameraZoomVector2;

    [Header("Middle Mouse")]
    public float middleMouseInputValue;

    [Header("Tunnel Modifiers")]
    public bool holding45DegreeTunnelModifier;

    [Header("Mouse Delta")]
    public Vector2 middleMouseDeltaValue;
    public float middleMouseDeltaXaxis;

    [Header("Primary Ray")]
    public bool inGameRayCastActive;
    /// <summary>
    /// Rebuilt each frame in Update while inGameRayCastActive is true; on PC it goes through the
    /// mouse and on console through the viewport centre.
    /// </summary>
    [HideInInspector] public Ray currentPrimaryRay;

    [Header("Selection Axis")]
    public float selectionWheelCurrentAngle;
    public float tempFindDegree;
    public Vector2 currentSelectionAxis;

    // Settings
    [SerializeField]
    [Header("Player Controls Options")]
    private bool invertLookX = false;
    [SerializeField] private bool invertLookY = false;
    [SerializeField] private bool invertOrbitX = false;
    [SerializeField] private bool invertOrbitY = false;
    /// <summary>
    /// Set to -1 or 1 by UpdatePlayerInvertControls from the matching invert flag, so readers can
    /// multiply an axis by it.
    /// </summary>
    [HideInInspector] public int invertLookXMultiplyer;
    [HideInInspector] public int invertLookYMultiplyer;
    [HideInInspector] public int invertOrbitXMultiplyer;
    [HideInInspector] public int invertOrbitYMultiplyer;

    /// <summary>
    /// Bit mask for the "Terrain" layer, set in Initialise and used to limit the drag raycasts in
    /// GetWorldMoveDelta.
    /// </summary>
    int terrainLayer;

    public void OnDisable()
    {
        inputManager.Disable();
    }

    /// <summary>
    /// Zeroes every stored axis value; SetCurrentActionMap calls it when switching to UIEvents.
    /// </summary>
    public void ResetMovementInputValues()
    {
        movementVector2 = Vector2.zero;
        movementVector2NoAcceleration = Vector2.zero;
        orbitVector2 = Vector2.zero;
        lookVector2 = Vector2.zero;
        pitchVector2 = Vector2.zero;
        cameraZoomVector2 = Vector2.zero;
        middleMouseInputValue = 0;
        middleMouseDeltaValue = Vector2.zero;
        middleMouseDeltaXaxis = 0;
    }

    /// <summary>
    /// Uses the shared RebindController.inputManager when a persistent controller exists, otherwise
    /// a new InputManager. Callbacks are registered before Enable. A loaded save starts in
    /// PlayerControls, and a new game starts in Intro.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        if (SceneReferenceController.SR.persistantController != null)
        {
            inputManager = RebindController.inputManager;
        }
        else
        {
            inputManager = new InputManager();
        }
        // Routes UI input through the input module of the persistent event system.
        playerInput.uiInputModule = SceneReferenceController.SR.persistantController.persistentEventSystem.inputModule;
        SetActionMapCallBacks();
        inputManager.Enable();
        inGameRayCastActive = true;
        UpdatePlayerInvertControls();
        holding45DegreeTunnelModifier = false;
        if (isLoaded == true)
        {
            SetCurrentActionMap(inputManager.PlayerControls);
        }
        else
        {
            SetCurrentActionMap(inputManager.Intro);
        }
        terrainLayer = LayerMask.GetMask("Terrain");

    }



    /// <summary>
    /// Runs every frame. It rebuilds the primary ray, then either handles a right-button drag or,
    /// when the button is up, clears the drag state and applies edge scrolling.
    /// </summary>
    private void Update()
    {
        if (inGameRayCastActive)
        {
            // Nothing below runs until a VersionController instance exists, so the ray and
            // movement stay unchanged until then.
            if (VersionController.VC == null) { return; }
            if (!VersionController.VC.isConsoleVersion)
            {
                currentPrimaryRay = mainCamera.ScreenPointToRay(Input.mousePosition);
            }
            else if (VersionController.VC.isConsoleVersion)
            {
                // On console the ray always goes through the screen centre, which stands in for a
                // cursor.
                currentPrimaryRay = mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
            }
        }
        // Right-drag panning only applies while gameplay raycasting is active and a mouse device
        // is present.
        if (inGameRayCastActive && Mouse.current != null && Mouse.current.rightButton.isPressed)
        {
            if (rightClickMove)
            {
                Vector3 WorldMoveDelta = GetWorldMoveDelta(_lastMousePos);
                movementVector2NoAcceleration = new Vector2(WorldMoveDelta.x, WorldMoveDelta.z);
            }
            else
            {
                rightClickMove = true;
                movementVector2NoAcceleration = Vector2.zero;
            }
            // The position is stored after the delta is taken, so the next frame measures against
            // this frame's position.
            _lastMousePos = Input.mousePosition;
            // Drag panning replaces axis movement, so keyboard or gamepad movement is zeroed while
            // the button is held.
            movementVector2 = Vector2.zero;
        }
        else
        {
            rightClickMove = false;
            movementVector2NoAcceleration = Vector2.zero;
            if (SceneReferenceController.SR.persistantController.settingsManager.edgeScrollingEnabled == true)
            {
                // Checks in order left, right, top, bottom; the first match wins. With
                // panBorderThickness 7 and a 1920×1080 screen, x in [-1, 7] pans left and x in
                // [1913, 1921] pans right. A corner such as (3, 1078) pans only left.
                if (edgeScrollingAllowed == true && movementLocked == false)
                {
                    float xMouse = Input.mousePosition.x;
                    float yMouse = Input.mousePosition.y;
                    if (xMouse >= -1f && xMouse <= panBorderThickness)
                    {
                        movementVector2 = Vector2.left;
                    }
                    else
                    if (xMouse >= Screen.width - panBorderThickness && xMouse <= Screen.width + 1)
                    {
                        movementVector2 = Vector2.right;
                    }
                    else
                    if (yMouse >= Screen.height - panBorderThickness && yMouse <= Screen.height + 1)
                    {
                        movementVector2 = Vector2.up;
                    }
                    else
                    if (yMouse >= -1f && yMouse <= panBorderThickness)
                    {
                        movementVector2 = Vector2.down;
                    }
                    else
                    {
                        // Inside the screen away from every edge band, edge scrolling sets
                        // movement to zero.
                        movementVector2 = Vector2.zero;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Hits the terrain with the current ray and with a ray through lastMousePosition, and returns
    /// then minus now. Dragging the cursor right therefore gives a leftward world offset, so the
    /// ground follows the cursor. If either ray misses the terrain within 1000 units, it falls back
    /// to the negated raw mouse delta rotated into camera space.
    /// </summary>
    private Vector3 GetWorldMoveDelta(Vector3 lastMousePosition)
    {
        Vector3 hitPointNow = Vector3.zero;
        Vector3 hitPointThen = Vector3.zero;
        if (Physics.Raycast(currentPrimaryRay, out RaycastHit hitInfo, 1000, terrainLayer))
        {
            hitPointNow = hitInfo.point;
            if (Physics.Raycast(mainCamera.ScreenPointToRay(lastMousePosition), out RaycastHit hitInfo2, 1000, terrainLayer))
            {
                return hitInfo2.point - hitPointNow;
            }
        }
        // Mouse.current is non-null here because Update only calls this while the right mouse
        // button is pressed.
        Vector2 delta = -Mouse.current.delta.ReadValue();
        // The screen delta's y becomes world z before rotation, so vertical mouse motion maps to
        // forward and back relative to the camera.
        Vector3 worldMoveDelta2 = mainCamera.transform.rotation * new Vector3(delta.x, 0, delta.y);
        return worldMoveDelta2;
    }


    /// <summary>
    /// Initialises input on demand if no InputManager exists yet, using the game controller's
    /// loaded-from-save flag to choose the starting map.
    /// </summary>
    public void BuildingSelected()
    {
        if (inputManager == null)
        {
            Initialise(sceneReferenceController.gameController.loadedFromSaveFile);
        }

    }

    public void BuildingDeselected()
    {
        SetCurrentActionMap(inputManager.PlayerControls);
    }

    public void MiddleMouseButtonPerformed()
    {

    }

    public Vector2 GetMovementVector2()
    {
        return movementVector2;
    }

    /// <summary>
    /// Marks a click for object placement, but only while an object is being placed or previewed.
    /// </summary>
    public void SetMousePressedTrue()
    {
        if (objectPlacement.ObjectToPlaceState == ObjectToPlaceState.ObjectToPlace || objectPlacement.ObjectToPlaceState == ObjectToPlaceState.Preview)
        {
            objectPlacement.mouseButtonPressed = true;
        }
    }

    public void DecreaseTimeScale()
    {
        sceneReferenceController.timeController.DecreaseTimeScale();
    }

    public void IncreaseTimeScale()
    {
        sceneReferenceController.timeController.IncreaseTimeScale();
    }

    /// <summary>
    /// Maps a signed angle into [0, 360) by adding 360 to negatives. For example, -90 becomes 270
    /// and 45 stays 45. Inputs below -360 would stay negative.
    /// </summary>
    public float FindDegree(float currentAngle)
    {
        if (currentAngle < 0)
        {
            currentAngle += 360;
        }
        return currentAngle;
    }

    /// <summary>
    /// Turns the selection-wheel stick into a pointer angle. When the stick is centred it reuses
    /// the wheel controller's previousSelectedAngle, so the pointer does not snap back.
    /// </summary>
    public void SelectionWheelAxis()
    {
        if (currentSelectionAxis.x == 0 && currentSelectionAxis.y == 0)
        {
            selectionWheelCurrentAngle = SceneReferenceController.SR.wheelSelectionController.previousSelectedAngle;
        }
        else
        {
            // Atan2 takes x first, so the angle is measured clockwise from straight up. For
            // example, (1, 0) gives 90, (0, -1) gives 180 and (-1, 0) gives -90.
            selectionWheelCurrentAngle = (Mathf.Atan2(currentSelectionAxis.x, currentSelectionAxis.y) * 180 / Mathf.PI);
        }
        // The z rotation is negated because Unity's positive z rotation is counter-clockwise,
        // while the angle above runs clockwise.
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.selectionWheelPointerGameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -selectionWheelCurrentAngle));
        // Stores the same angle normalised to [0, 360), for example -90 becomes 270.
        tempFindDegree = FindDegree(selectionWheelCurrentAngle);
    }

    public void UpdatePlayerInvertControls()
    {
        invertLookXMultiplyer = invertLookX ? -1 : 1;
        invertLookYMultiplyer = invertLookY ? -1 : 1;

        invertOrbitXMultiplyer = invertOrbitX ? -1 : 1;
        invertOrbitYMultiplyer = invertOrbitY ? -1 : 1;
    }

    /// <summary>
    /// Ignored until the intro is over. It clears old user-report screenshots and takes two new
    /// ones, at 2048 and 512 pixels, before starting the delayed pause.
    /// </summary>
    public void PauseGame()
    {
        if (SceneReferenceController.SR.gameIntro.introOver == false) return;
        SceneReferenceController.SR.persistantController.toolTipManager.DeactivateToolTip();
        UnityUserReporting.CurrentClient.ClearScreenshots();
        UnityUserReporting.CurrentClient.TakeScreenshot(2048, 2048, s => { });
        UnityUserReporting.CurrentClient.TakeScreenshot(512, 512, s => { });
        StartCoroutine(PostScreenShotPause());
    }

    /// <summary>
    /// Waits 0.05 seconds of unscaled time, so the wait finishes even when the time scale is zero.
    /// It then pauses, focuses the return-to-game button and cancels any building or drawing
    /// placement in progress.
    /// </summary>
    public IEnumerator PostScreenShotPause()
    {
        yield return new WaitForSecondsRealtime(0.05f);
        SceneReferenceController.SR.gameController.PauseGame();
        SceneReferenceController.SR.persistantController.persistentEventSystem.SetSelectedUIElement(sceneReferenceController.menuControllerGameStart.returnToGameButton);
        objectPlacement.CancelBuildingPlacement();
        objectPlacement.CancelDrawingPlacement();
    }

    /// <summary>
    /// Does nothing once the game is over. Otherwise it unwinds whatever is open: a pause, a
    /// console full-screen panel (back to the selection wheel), a full-screen menu, or a
    /// shortcut-opened menu (back to gameplay). It closes the tooltip at the end.
    /// </summary>
    public void ResumeGame()
    {
        if (Game.current != null)
        {
            if (Game.current.gameOver == true) { return; }
        }
        if (SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate != null)
        {
            SetCurrentActionMap(inputManager.PlayerControls);
        }
        // While paused, it calls the game controller's PauseGame again to leave the pause.
        if (sceneReferenceController.menuControllerGameStart.gamePaused == true)
        {
            SceneReferenceController.SR.gameController.PauseGame();
        }
        // On console, a full-screen panel that was not opened by a shortcut returns to the
        // selection wheel instead of to gameplay.
        if (SceneReferenceController.SR.menuController.menuControllerClickableObject.fullScreenPanelOpen == true && VersionController.VC.isConsoleVersion == true && SceneReferenceController.SR.menuController.menuControllerClickableObject.menuShortcut == false)
        {
            SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.CloseFullScreenPanels();
            SceneReferenceController.SR.menuController.menuControllerWheelSelection.ToggleSelectionPanel();
            SetCurrentActionMap(inputManager.ConsoleSelectionWheelControls);
        }
        else
        {
            if (SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.fullScreenPanelOpen == true)
            {
                SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.CloseFullScreenPanels();
            }
            else
            {
                // menuShortcut is set by OnToggleOxygenLens. This branch clears it and returns
                // control to PlayerControls.
                if (SceneReferenceController.SR.menuController.menuControllerClickableObject.menuShortcut == true)
                {
                    SceneReferenceController.SR.menuController.menuControllerClickableObject.menuShortcut = false;
                    SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.CloseFullScreenPanels();
                    SetCurrentActionMap(inputManager.PlayerControls);
                }
            }
        }
        SceneReferenceController.SR.menuController.menuControllerToolTip.DeactivateToolTip();
    }

    /// <summary>
    /// Console gets the screen centre by integer division, so a 1919-pixel width gives x 959. PC
    /// gets the raw mouse position.
    /// </summary>
    public Vector3 PlayerCursorPosition()
    {
        if (VersionController.VC.isConsoleVersion == true)
        {
            return new Vector3((Screen.width / 2), (Screen.height / 2), 0);
        }
        else
        {
            return new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
        }
    }

    /// <summary>
    /// Compares the requested map against each wrapper's map and sets the enabled maps to match.
    /// UIEvents stays on for Intro, PlayerControls and Photomode but is turned off for
    /// CinematicCamera. Any other map, such as ConsoleSelectionWheelControls or InGameMenuControls,
    /// matches no branch, so no map's state changes here.
    /// </summary>
    public void SetCurrentActionMap(InputActionMap newActionMap)
    {
        if (newActionMap == inputManager.UIEvents.Get())
        {
            inputManager.UIEvents.Enable();
            inputManager.PlayerControls.Disable();
            inputManager.Photomode.Disable();
            inputManager.Intro.Disable();
            inputManager.CinematicCamera.Disable();
            // Switching to UI-only input zeroes every stored axis and stops the per-frame ray, so
            // the camera stops following old values.
            ResetMovementInputValues();
            inGameRayCastActive = false;
        }
        else
        {
            if (newActionMap == inputManager.Intro.Get())
            {
                inputManager.UIEvents.Enable();
                inputManager.Intro.Enable();
                inputManager.PlayerControls.Disable();
                inputManager.CinematicCamera.Disable();
                inGameRayCastActive = false;
            }
            else
            {
                if (newActionMap == inputManager.PlayerControls.Get())
                {
                    inputManager.UIEvents.Enable();
                    inputManager.PlayerControls.Enable();
                    inputManager.Intro.Disable();
                    inputManager.Photomode.Disable();
                    inputManager.CinematicCamera.Disable();
                    inGameRayCastActive = true;
                }
                else
                {
                    if (newActionMap == inputManager.Photomode.Get())
                    {
                        inputManager.UIEvents.Enable();
                        inputManager.Photomode.Enable();
                        inputManager.PlayerControls.Disable();
                        inputManager.Intro.Disable();
                        inputManager.CinematicCamera.Disable();
                        inGameRayCastActive = true;
                    }
                    else
                    {
                        if (newActionMap == inputManager.CinematicCamera.Get())
                        {
                            inputManager.UIEvents.Disable();
                            inputManager.Photomode.Disable();
                            inputManager.PlayerControls.Disable();
                            inputManager.Intro.Disable();
                            inputManager.CinematicCamera.Enable();
                            inGameRayCastActive = false;
                        }
                    }
                }

            }
        }
    }

    /// <summary>
    /// Registers this object as the handler for six action maps. It has to run after inputManager
    /// is assigned, or no callbacks reach this class.
    /// </summary>
    void SetActionMapCallBacks()
    {
        inputManager.PlayerControls.SetCallbacks(this);
        inputManager.UIEvents.SetCallbacks(this);
        inputManager.Intro.SetCallbacks(this);
        inputManager.CinematicCamera.SetCallbacks(this);
        inputManager.Photomode.SetCallbacks(this);
        inputManager.ConsoleSelectionWheelControls.SetCallbacks(this);
    }

    public void OnDisconnectedController()
    {

    }
    public void OnReconnectedController()
    {

    }

    /// <summary>
    /// Ignored while paused. Any non-zero direction blocks edge scrolling until the input returns
    /// to zero, so the two sources do not fight over movementVector2.
    /// </summary>
    public void OnMove(InputAction.CallbackContext context)
    {
        if (sceneReferenceController.menuControllerGameStart.gamePaused == false)
        {
            movementVector2 = context.ReadValue<Vector2>();
            if (movementVector2 != Vector2.zero)
            {
                edgeScrollingAllowed = false;
            }
            else
            {
                edgeScrollingAllowed = true;
            }
        }
    }

    public void OnOrbit(InputAction.CallbackContext context)
    {
        if (sceneReferenceController.menuControllerGameStart.gamePaused == false)
        {
            orbitVector2 = context.ReadValue<Vector2>();
        }
    }

    public void OnLookConsole(InputAction.CallbackContext context)
    {
        if (sceneReferenceController.menuControllerGameStart.gamePaused == false)
        {
            lookVector2 = context.ReadValue<Vector2>();
        }
    }

    public void OnZoom(InputAction.CallbackContext context)
    {
        if (sceneReferenceController.menuControllerGameStart.gamePaused == false)
        {
            cameraZoomVector2 = context.ReadValue<Vector2>();
        }
    }

    public void OnPitch(InputAction.CallbackContext context)
    {
        if (sceneReferenceController.menuControllerGameStart.gamePaused == false)
        {
            pitchVector2 = context.ReadValue<Vector2>();
        }
    }

    /// <summary>
    /// While duplicate mode is held (see OnShortcut_Duplicate), a left click runs the shift-click
    /// action instead. Only the normal click also flags a mouse press for placement.
    /// </summary>
    public void OnPrimarySelection(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            if (SceneReferenceController.SR.clickController.duplicateActive == true)
            {
                clickController.Action_ShiftLeftClickDown();
            }
            else
            {
                clickController.Action_LeftClickDown();
                SetMousePressedTrue();
            }
        }
    }

    /// <summary>
    /// Only acts while not paused, and only on the performed phase.
    /// </summary>
    public void OnCancelBuildingPlacement(InputAction.CallbackContext context)
    {
        if (SceneReferenceController.SR.menuControllerGameStart.gamePaused == false)
        {
            if (context.performed)
            {
                objectPlacement.CancelBuildingPlacement();
            }
        }

    }

    public void OnPause(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            PauseGame();
        }
    }

    public void OnDecreaseTimeScale(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            DecreaseTimeScale();
        }
    }

    public void OnIncreaseTimeScale(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            IncreaseTimeScale();
        }
    }

    public void OnMiddleMouse(InputAction.CallbackContext context)
    {
        if (sceneReferenceController.menuControllerGameStart.gamePaused == false)
        {
            middleMouseInputValue = context.ReadValue<float>();
        }
    }

    /// <summary>
    /// Stored whether or not the game is paused, unlike the other axis handlers.
    /// </summary>
    public void OnMouseDelta(InputAction.CallbackContext context)
    {
        middleMouseDeltaValue = context.ReadValue<Vector2>();
    }

    /// <summary>
    /// Only applies when no path is being built. Pressing sets the camera shift multiplier to its
    /// maximum, and releasing resets it to 1.
    /// </summary>
    public void OnShiftModifier(InputAction.CallbackContext context)
    {
        if (SceneReferenceController.SR.pathController.activePathBuilder == null)
        {
            if (context.performed)
            {
                SceneReferenceController.SR.cameraController.cameraMovmentTemp.currentShiftMult = SceneReferenceController.SR.cameraController.cameraMovmentTemp.maxShiftMult;
            }
            if (context.canceled)
            {
                SceneReferenceController.SR.cameraController.cameraMovmentTemp.currentShiftMult = 1;
            }
        }
    }

    /// <summary>
    /// Opens the selection wheel in normal (not full-screen) mode, picks the current category and
    /// switches to the wheel's action map.
    /// </summary>
    public void OnToggleSelectionWheel(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.menuShortcut = false;
            SceneReferenceController.SR.wheelSelectionController.isFullScreenSelectionScreen = false;
            SceneReferenceController.SR.menuController.menuControllerWheelSelection.ToggleSelectionPanel();
            SceneReferenceController.SR.wheelSelectionController.SetCurrentWheelCategory();
            SetCurrentActionMap(inputManager.ConsoleSelectionWheelControls);
        }
    }

    /// <summary>
    /// Toggles between stopped and running time, and is ignored before the intro ends. On resume it
    /// restores timeBeforePause and highlights that speed capped at 3; for example,
    /// currentTimeSpeed 4 highlights button 3.
    /// </summary>
    public void OnSetTimeScale0(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            if (SceneReferenceController.SR.gameIntro.introOver == false) return;
            if (SceneReferenceController.SR.timeController.paused == false)
            {
                SceneReferenceController.SR.timeController.SetTime(0);
                sceneReferenceController.menuController.menuControllerPause.ShowHightlight(0);
            }
            else
            {
                if (SceneReferenceController.SR.timeController.paused == true)
                {
                    SceneReferenceController.SR.timeController.SetTime(SceneReferenceController.SR.timeController.timeBeforePause);
                    int tempInt = SceneReferenceController.SR.timeController.currentTimeSpeed > 3 ? 3 : SceneReferenceController.SR.timeController.currentTimeSpeed;
                    sceneReferenceController.menuController.menuControllerPause.ShowHightlight(tempInt);
                }
            }
        }
    }

    /// <summary>
    /// The intro can only be skipped while it is still running.
    /// </summary>
    public void OnSkipIntro(InputAction.CallbackContext context)
    {
        if (gameIntro != null)
        {
            if (gameIntro.introOver == false && context.performed)
            {
                gameIntro.SkipIntro();
            }
        }
    }

    /// <summary>
    /// Rotation only works while an object is being placed, not during preview.
    /// </summary>
    public void OnRotateClockwise(InputAction.CallbackContext context)
    {
        if (objectPlacement.ObjectToPlaceState == ObjectToPlaceState.ObjectToPlace)
        {
            if (context.performed)
            {
                objectPlacement.RotateBuildingClockwise();
            }
        }
    }

    public void OnRotateAntiClockwise(InputAction.CallbackContext context)
    {
        if (objectPlacement.ObjectToPlaceState == ObjectToPlaceState.ObjectToPlace)
        {
            if (context.performed)
            {
                objectPlacement.RotateBuildingAntiClockwise();
            }
        }
    }

    /// <summary>
    /// Opens the selection wheel in full-screen mode with the full-screen category and switches to
    /// the wheel's action map.
    /// </summary>
    public void OnContinueAdvisor(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            SceneReferenceController.SR.wheelSelectionController.isFullScreenSelectionScreen = true;
            SceneReferenceController.SR.menuController.menuControllerWheelSelection.ToggleSelectionPanel();
            SceneReferenceController.SR.wheelSelectionController.SetFullScreenCategory();
            SetCurrentActionMap(inputManager.ConsoleSelectionWheelControls);
        }
    }

    /// <summary>
    /// Only raises the menuShortcut flag, which ResumeGame later reads to close the menu and return
    /// to gameplay.
    /// </summary>
    public void OnToggleOxygenLens(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.menuShortcut = true;
        }
    }

    public void OnTogglePowerLens(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            objectPlacement.SpawnGameObject(5);
        }
    }

    public void OnNavigate(InputAction.CallbackContext context)
    {
    }

    public void OnSubmit(InputAction.CallbackContext context)
    {
    }

    /// <summary>
    /// Resume is ignored unless the user-reporting script is in its Ready state.
    /// </summary>
    public void OnResumeGame(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            if (SceneReferenceController.SR.persistantController.userReportingScript.State == UnityUserReporting.UserReportState.Ready)
            {
                ResumeGame();
            }
        }
    }

    /// <summary>
    /// Stores the raw stick value every phase, so releasing the stick stores zero, which
    /// SelectionWheelAxis treats as "keep the previous angle".
    /// </summary>
    public void OnSelctionWheelAxis(InputAction.CallbackContext context)
    {
        currentSelectionAxis = context.ReadValue<Vector2>();
    }

    /// <summary>
    /// After choosing an item, normal wheel mode returns to gameplay controls, while full-screen
    /// mode keeps the wheel map active.
    /// </summary>
    public void OnSelectSelectionWheel(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            wheelSelectionController.SelectWheelItem();
            if (SceneReferenceController.SR.wheelSelectionController.isFullScreenSelectionScreen == false)
            {
                SetCurrentActionMap(inputManager.PlayerControls);
            }
        }
    }

    public void OnToggleSelectionPanel(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            SceneReferenceController.SR.menuController.menuControllerWheelSelection.ToggleSelectionPanel();
            SetCurrentActionMap(inputManager.PlayerControls);
        }
    }

    public void OnPreviousSelectionWheelCategory(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            wheelSelectionController.PreviousCategory();
        }
    }

    public void OnNextSelectionWheelCategory(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            wheelSelectionController.NextCategory();
        }
    }

    public void OnRightClick(InputAction.CallbackContext context)
    {
    }

    public void OnMiddleClick(InputAction.CallbackContext context)
    {
    }

    public void OnScrollWheel(InputAction.CallbackContext context)
    {
    }

    public void OnClick(InputAction.CallbackContext context)
    {

    }

    public void OnPoint(InputAction.CallbackContext context)
    {
    }

    public void OnCancel(InputAction.CallbackContext context)
    {
    }

    /// <summary>
    /// Turns off every action map and locks edge scrolling. EnableInputManager reverses both.
    /// </summary>
    public void DisableInputManager()
    {
        inputManager.Disable();
        movementLocked = true;
    }

    public void EnableInputManager()
    {
        inputManager.Enable();
        movementLocked = false;
    }

    /// <summary>
    /// Photo mode can only be toggled when developer mode is on.
    /// </summary>
    public void OnTogglePhotoMode(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            if (DeveloperMode.DM.isDevMode == true)
            {
                SceneReferenceController.SR.photoModeController.TogglePhotoMode();
            }
        }
    }

    /// <summary>
    /// InGameMenuControls matches no branch in SetCurrentActionMap, so this call leaves each map's
    /// enabled state unchanged.
    /// </summary>
    public void ActivateFullScreenControls()
    {
        SetCurrentActionMap(inputManager.InGameMenuControls);
    }

    public void DeactivateFullScreenControls()
    {
    }

    public void OnSetTimeScale1(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            SceneReferenceController.SR.timeController.SetTime(1);
            sceneReferenceController.menuController.menuControllerPause.ShowHightlight(1);
        }
    }

    public void OnSetTimeScale2(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            SceneReferenceController.SR.timeController.SetTime(2);
            sceneReferenceController.menuController.menuControllerPause.ShowHightlight(2);
        }
    }

    /// <summary>
    /// The third speed option runs at time scale 4 but lights highlight slot 3.
    /// </summary>
    public void OnSetTimeScale3(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            SceneReferenceController.SR.timeController.SetTime(4);
            sceneReferenceController.menuController.menuControllerPause.ShowHightlight(3);
        }
    }


    /// <summary>
    /// Flips the gameplay canvas and sets the visual-effects highlight to the canvas's new active
    /// state.
    /// </summary>
    public void OnToggleHideUI(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            SceneReferenceController.SR.menuController.mainGameplayCanvas.SetActive(!SceneReferenceController.SR.menuController.mainGameplayCanvas.activeSelf);
            SceneReferenceController.SR.visualEffectsController.SetHighlight(SceneReferenceController.SR.menuController.mainGameplayCanvas.activeSelf);
        }

    }

    public void OnAutoSave(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            SceneReferenceController.SR.persistantController.saveGameController.QuickSaveAction();
        }
    }

    public void OnToggleMap(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.ToggleExplorationCanvas();
        }
    }

    public void OnToggleBuildMenu(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            SceneReferenceController.SR.menuController.menuControllerBuilding.OpenCloseBuildingSelectionMenu();
        }
    }

    public void OnShortcut_Home(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            SceneReferenceController.SR.cameraController.CycleThroughOutposts(true);
        }
    }

    public void OnSkipCutscene(InputAction.CallbackContext context)
    {
        if (cutsceneManager != null)
        {
            if (cutsceneManager.cutsceneActive == true)
            {
                if (context.performed)
                {
                    cutsceneManager.SkipCutscene();
                }
            }
        }
    }

    /// <summary>
    /// Does nothing while a path is being built or an object is already being placed. Otherwise it
    /// looks up the connecting-tunnel prefab by its building-list index and starts placing it.
    /// </summary>
    public void OnShortcut_Tunnels(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            if (SceneReferenceController.SR.pathController.activePathBuilder != null)
            {
                return;
            }
            if (SceneReferenceController.SR.objectPlacement.ObjectToPlaceState == ObjectToPlaceState.NoObjectToPlace)
            {
                SceneReferenceController.SR.objectPlacement.SpawnGameObject(SceneReferenceController.SR.prefabManager.GetBuildingGameObject(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(BuildingTypesEnum.ConnectingTunnel)));
            }
        }
    }

    /// <summary>
    /// Uses the same guards as the tunnel shortcut, and also turns the power lens on after spawning
    /// the power line.
    /// </summary>
    public void OnShortcut_PowerLines(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            if (SceneReferenceController.SR.pathController.activePathBuilder != null)
            {
                return;
            }
            if (SceneReferenceController.SR.objectPlacement.ObjectToPlaceState == ObjectToPlaceState.NoObjectToPlace)
            {

                SceneReferenceController.SR.objectPlacement.SpawnGameObject(SceneReferenceController.SR.prefabManager.GetBuildingGameObject(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(BuildingTypesEnum.PowerLine)));
                SceneReferenceController.SR.menuController.menuControllerLenses.TogglePowerLens(true);
            }

        }
    }

    /// <summary>
    /// Works as a hold: pressing sets duplicateActive and releasing clears it, and
    /// OnPrimarySelection checks the flag on each click.
    /// </summary>
    public void OnShortcut_Duplicate(InputAction.CallbackContext context)
    {
        if(context.performed)
        {
            SceneReferenceController.SR.clickController.duplicateActive = true;
        }
        if (context.canceled)
        {
            SceneReferenceController.SR.clickController.duplicateActive = false;
        }
    }
}
