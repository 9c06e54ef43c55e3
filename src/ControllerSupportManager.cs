/*
 * Tracks which kind of input the player last used (mouse or touch, keyboard, or controller) and
 * provides an InControl action set of game and UI actions with default bindings. OnEnable builds
 * the action set and hands its submit, cancel and move actions to the UI input module. It then
 * starts a coroutine that classifies the latest input source every frame, switches mouse
 * raycasting and selection on or off, raises InputTypeChanged, and records scroll-wheel and
 * discrete-input state. The fire properties read the shared Fire action and swap press and release
 * when the reverse-fire setting applies to the current input type. Keyboard rebinding goes through
 * RebindKey, whose listen callbacks check currentKeys for conflicts and save the chosen key in
 * PlayerPrefs.
 */
using InControl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// InputModule must be assigned before Awake runs, because Awake reads a component from it without
/// a null check.
/// </summary>
public class ControllerSupportManager : SingletonMono<ControllerSupportManager> {

  /// <summary>
  /// MouseOrTouch is also the fallback when the set's last binding source is none of key, mouse or
  /// device.
  /// </summary>
  public enum InputType {
    MouseOrTouch,
    Keyboard,
    Controller,
  }

  public delegate void InputTypeChangedDelegate(InputType inputType);

  /// <summary>
  /// Invoked from UpdateCoroutine only on frames where the classified type differs from
  /// LastInputType. It receives the new type before LastInputType is updated.
  /// </summary>
  public InputTypeChangedDelegate InputTypeChanged;

  public InControlInputModule InputModule;

  StandaloneInputModule standaloneInput;

  /// <summary>
  /// The constructor only creates unbound actions. CreateWithDefaultBindings attaches the bindings
  /// and the rebinding listen callbacks.
  /// </summary>
  public class InputModuleActions : PlayerActionSet {
    public PlayerAction UISubmit;
    public PlayerAction UICancel;
    public PlayerAction UISpecial;
    public PlayerAction Menu;

    public PlayerAction ShowInfo;

    public PlayerTwoAxisAction Fly;
    public PlayerTwoAxisAction UINavigate;
    public PlayerTwoAxisAction Scroll;

    public PlayerAction Fire;

    public PlayerAction FlyLeft;
    public PlayerAction FlyRight;
    public PlayerAction FlyUp;
    public PlayerAction FlyDown;

    public PlayerAction UINavigateLeft;
    public PlayerAction UINavigateRight;
    public PlayerAction UINavigateUp;
    public PlayerAction UINavigateDown;

    public PlayerAction ScrollLeft;
    public PlayerAction ScrollRight;
    public PlayerAction ScrollUp;
    public PlayerAction ScrollDown;

    public PlayerAction FlyDiscreteLeft;
    public PlayerAction FlyDiscreteRight;
    public PlayerAction FlyDiscreteUp;
    public PlayerAction FlyDiscreteDown;

    public PlayerAction UIDiscreteLeft;
    public PlayerAction UIDiscreteRight;
    public PlayerAction UIDiscreteUp;
    public PlayerAction UIDiscreteDown;

    public PlayerAction FlyAnalogLeft;
    public PlayerAction FlyAnalogRight;

    public PlayerAction UIAnalogLeft;
    public PlayerAction UIAnalogRight;


    public PlayerAction PrevSection;
    public PlayerAction NextSection;

    PlayerAction MouseLeft;
    PlayerAction MouseRight;
    PlayerAction MouseUp;
    PlayerAction MouseDown;

    /// <summary>
    /// Maps each keyboard-rebindable action (Fly Up, Down, Left, Right and Fire) to its current
    /// key. The rebinding callbacks check this map for conflicts, and RebindKey reads from it which
    /// binding to replace.
    /// </summary>
    public Dictionary<PlayerAction, Key> currentKeys = new Dictionary<PlayerAction, Key>();

    /// <summary>
    /// Set by RebindKey and invoked from the listen callbacks without a null check, so a rebind
    /// must start through RebindKey. A later RebindKey call replaces both callbacks.
    /// </summary>
    System.Action<Key> keyRebindCallback;
    System.Action cancelRebindCallback;

    /// <summary>
    /// The names given here are also the prefix of the PlayerPrefs keys (name + "_key"). Renaming
    /// an action therefore leaves its saved key unread.
    /// </summary>
    public InputModuleActions(){
      UISubmit            = CreatePlayerAction("Submit");
      UICancel            = CreatePlayerAction("Cancel");
      UISpecial           = CreatePlayerAction("Special");
      Menu                = CreatePlayerAction("Menu");

      ShowInfo            = CreatePlayerAction("Show Info");

      FlyLeft             = CreatePlayerAction("Fly Left");
      FlyRight            = CreatePlayerAction("Fly Right");
      FlyUp               = CreatePlayerAction("Fly Up");
      FlyDown             = CreatePlayerAction("Fly Down");

      UINavigateLeft      = CreatePlayerAction("UI Navigate Left");
      UINavigateRight     = CreatePlayerAction("UI Navigate Right");
      UINavigateUp        = CreatePlayerAction("UI Navigate Up");
      UINavigateDown      = CreatePlayerAction("UI Navigate Down");

      ScrollLeft          = CreatePlayerAction("Scroll Left");
      ScrollRight         = CreatePlayerAction("Scroll Right");
      ScrollUp            = CreatePlayerAction("Scroll Up");
      ScrollDown          = CreatePlayerAction("Scroll Down");

      FlyAnalogLeft       = CreatePlayerAction("Fly Analog Left"); 
      FlyAnalogRight      = CreatePlayerAction("Fly Analog Right");
      UIAnalogLeft        = CreatePlayerAction("UI Analog Left");
      UIAnalogRight       = CreatePlayerAction("UI Analog Right");

      FlyDiscreteLeft     = CreatePlayerAction("Fly Discrete Left");
      FlyDiscreteRight    = CreatePlayerAction("Fly Discrete Right");
      FlyDiscreteUp       = CreatePlayerAction("Fly Discrete Up");
      FlyDiscreteDown     = CreatePlayerAction("Fly Discrete Down");
      
      UIDiscreteLeft      = CreatePlayerAction("UI Discrete Left");
      UIDiscreteRight     = CreatePlayerAction("UI Discrete Right");
      UIDiscreteUp        = CreatePlayerAction("UI Discrete Up");
      UIDiscreteDown      = CreatePlayerAction("UI Discrete Down");

      PrevSection       = CreatePlayerAction("Previous Section");
      NextSection       = CreatePlayerAction("Next Section");

      // The two-axis actions must be created after their parts. The arguments go negative X,
      // positive X, negative Y, positive Y, which is why Down comes before Up.
      Fly                 = CreateTwoAxisPlayerAction(FlyLeft, FlyRight, FlyDown, FlyUp);
      UINavigate          = CreateTwoAxisPlayerAction(UINavigateLeft, UINavigateRight, UINavigateDown, UINavigateUp);
      Scroll              = CreateTwoAxisPlayerAction(ScrollLeft, ScrollRight, ScrollDown, ScrollUp);

      Fire                = CreatePlayerAction("Fire");

      MouseLeft           = CreatePlayerAction("Mouse Left");
      MouseRight          = CreatePlayerAction("Mouse Right");
      MouseUp             = CreatePlayerAction("Mouse Up");
      MouseDown           = CreatePlayerAction("Mouse Down");
    }


    /// <summary>
    /// Builds a fresh set with all bindings attached. Saved keys are applied before any keyboard
    /// binding is added, so each default binding already uses the player's chosen key.
    /// </summary>
    public static InputModuleActions CreateWithDefaultBindings(){

      InputModuleActions module = new InputModuleActions();

      // Submit can be Space or A (controller) or Return
      module.UISubmit.AddDefaultBinding(InputControlType.Action1);
      module.UISubmit.AddDefaultBinding(Key.Return );
      module.UISubmit.AddDefaultBinding(Key.Space  );

      // Cancel is B (controller)
      module.UICancel .AddDefaultBinding(InputControlType.Action2);

      // Special can be Tab (keyboard), X (controller)
      module.UISpecial.AddDefaultBinding(InputControlType.Action3);
      module.UISpecial.AddDefaultBinding(Key.Tab);

      module.Menu     .AddDefaultBinding(InputControlType.Start);
      module.Menu     .AddDefaultBinding(InputControlType.Menu);
      module.Menu     .AddDefaultBinding(InputControlType.Options);

      module.ShowInfo .AddDefaultBinding(InputControlType.Action4);
      module.ShowInfo .AddDefaultBinding(Key.I);

      // Hard-coded keys go in first so that saved preferences in the loop below can overwrite
      // them.
      module.currentKeys[module.FlyUp   ] = Key.UpArrow   ;
      module.currentKeys[module.FlyDown ] = Key.DownArrow ;
      module.currentKeys[module.FlyLeft ] = Key.LeftArrow ;
      module.currentKeys[module.FlyRight] = Key.RightArrow;
      module.currentKeys[module.Fire    ] = Key.Space;

      // Import existing prefs
      PlayerAction[] rebindables = new PlayerAction[]{
        module.FlyUp, module.FlyDown, module.FlyLeft, module.FlyRight, module.Fire
      };
      foreach(PlayerAction action in rebindables){
        if( PlayerPrefs.HasKey(action.Name + "_key") ){
          // Enum.Parse throws if the saved string is not a Key member name. Building the set then
          // fails.
          module.currentKeys[action] = (Key)Enum.Parse(typeof(Key), PlayerPrefs.GetString(action.Name + "_key") );
        }
      }

      module.FlyUp   .AddDefaultBinding( InputControlType.LeftStickUp    );
      module.FlyUp   .AddDefaultBinding( InputControlType.DPadUp );
      // The keyboard binding comes from currentKeys rather than a fixed key. For example, if "Fly
      // Up_key" holds W, W is bound here instead of Up Arrow.
      module.FlyUp   .AddDefaultBinding( module.currentKeys[module.FlyUp   ]);

      module.FlyDown .AddDefaultBinding( InputControlType.LeftStickDown  );
      module.FlyDown .AddDefaultBinding( InputControlType.DPadDown  );
      module.FlyDown .AddDefaultBinding( module.currentKeys[module.FlyDown ]);

      module.FlyLeft .AddDefaultBinding( InputControlType.LeftStickLeft  );
      module.FlyLeft .AddDefaultBinding( InputControlType.DPadLeft  );
      module.FlyLeft .AddDefaultBinding( module.currentKeys[module.FlyLeft ]);

      // The analog variants bind only sticks, so they respond only to analog input. The discrete
      // variants below bind the d-pad plus the fly key.
      module.FlyAnalogLeft .AddDefaultBinding( InputControlType.LeftStickLeft    );
      module.FlyAnalogLeft .AddDefaultBinding( InputControlType.RightStickLeft   );

      module.FlyDiscreteLeft .AddDefaultBinding( InputControlType.DPadLeft  );
      // The discrete actions read currentKeys only here, when the set is built. A runtime rebind
      // updates only the action being rebound and its currentKeys entry.
      module.FlyDiscreteLeft .AddDefaultBinding( module.currentKeys[module.FlyLeft ]);

      module.FlyRight.AddDefaultBinding( InputControlType.LeftStickRight );
      module.FlyRight.AddDefaultBinding( InputControlType.DPadRight );
      module.FlyRight.AddDefaultBinding( module.currentKeys[module.FlyRight]);

      module.FlyAnalogRight.AddDefaultBinding( InputControlType.LeftStickRight   );
      module.FlyAnalogRight.AddDefaultBinding( InputControlType.RightStickRight  );

      module.FlyDiscreteRight.AddDefaultBinding( InputControlType.DPadRight );
      module.FlyDiscreteRight.AddDefaultBinding( module.currentKeys[module.FlyRight]);

      module.FlyDiscreteUp.AddDefaultBinding( InputControlType.DPadUp );
      module.FlyDiscreteUp.AddDefaultBinding( module.currentKeys[module.FlyUp   ]);

      module.FlyDiscreteDown.AddDefaultBinding( InputControlType.DPadDown );
      module.FlyDiscreteDown.AddDefaultBinding( module.currentKeys[module.FlyDown ]);

      // UI navigation uses fixed arrow keys, not currentKeys, so rebinding the fly keys leaves
      // these bindings unchanged.
      module.UINavigateUp          .AddDefaultBinding( InputControlType.LeftStickUp   );
      module.UINavigateUp          .AddDefaultBinding( InputControlType.DPadUp );
      module.UINavigateUp          .AddDefaultBinding( Key.UpArrow );
      module.UINavigateDown        .AddDefaultBinding( InputControlType.LeftStickDown );
      module.UINavigateDown        .AddDefaultBinding( InputControlType.DPadDown );
      module.UINavigateDown        .AddDefaultBinding( Key.DownArrow );
      module.UINavigateLeft        .AddDefaultBinding( InputControlType.LeftStickLeft );
      module.UINavigateLeft        .AddDefaultBinding( InputControlType.DPadLeft );
      module.UINavigateLeft        .AddDefaultBinding( Key.LeftArrow );

      module.UIAnalogLeft        .AddDefaultBinding( InputControlType.LeftStickLeft   );

      module.UIDiscreteLeft        .AddDefaultBinding( InputControlType.DPadLeft );
      module.UIDiscreteLeft        .AddDefaultBinding( Key.LeftArrow );

      module.UINavigateRight       .AddDefaultBinding( InputControlType.LeftStickRight );
      module.UINavigateRight       .AddDefaultBinding( InputControlType.DPadRight );
      module.UINavigateRight       .AddDefaultBinding( Key.RightArrow);

      module.UIAnalogRight        .AddDefaultBinding( InputControlType.LeftStickRight   );

      module.UIDiscreteRight        .AddDefaultBinding( InputControlType.DPadRight );
      module.UIDiscreteRight        .AddDefaultBinding( Key.RightArrow );

      module.UIDiscreteUp          .AddDefaultBinding( InputControlType.DPadUp);
      module.UIDiscreteUp          .AddDefaultBinding( Key.UpArrow);

      module.UIDiscreteDown        .AddDefaultBinding( InputControlType.DPadDown);
      module.UIDiscreteDown        .AddDefaultBinding( Key.DownArrow);

      // Scroll responds only to the right stick.
      module.ScrollUp              .AddDefaultBinding( InputControlType.RightStickUp   );
      module.ScrollDown            .AddDefaultBinding( InputControlType.RightStickDown );
      module.ScrollLeft            .AddDefaultBinding( InputControlType.RightStickLeft  );
      module.ScrollRight           .AddDefaultBinding( InputControlType.RightStickRight  );

      module.PrevSection         .AddDefaultBinding( InputControlType.LeftBumper);
      module.PrevSection         .AddDefaultBinding( InputControlType.LeftTrigger);
      module.PrevSection         .AddDefaultBinding( Key.LeftBracket);

      module.NextSection         .AddDefaultBinding( InputControlType.RightBumper);
      module.NextSection         .AddDefaultBinding( InputControlType.RightTrigger);
      module.NextSection         .AddDefaultBinding( Key.RightBracket);

      // Every face button, bumper and trigger fires. Action1 also submits in menus.
      module.Fire.AddDefaultBinding( InputControlType.Action1         );
      module.Fire.AddDefaultBinding( InputControlType.Action2         );
      module.Fire.AddDefaultBinding( InputControlType.Action3         );
      module.Fire.AddDefaultBinding( InputControlType.Action4         );
      module.Fire.AddDefaultBinding( InputControlType.LeftBumper   );
      module.Fire.AddDefaultBinding( InputControlType.LeftTrigger  );
      module.Fire.AddDefaultBinding( InputControlType.RightBumper  );
      module.Fire.AddDefaultBinding( InputControlType.RightTrigger );
      module.Fire.AddDefaultBinding( module.currentKeys[module.Fire       ]);

      // These private mouse-axis actions belong to no two-axis action. They give the set a mouse
      // binding source, which UpdateCoroutine maps to MouseOrTouch.
      module.MouseUp             .AddDefaultBinding( Mouse.PositiveY);
      module.MouseDown           .AddDefaultBinding( Mouse.NegativeY);
      module.MouseLeft           .AddDefaultBinding( Mouse.NegativeX);
      module.MouseRight          .AddDefaultBinding( Mouse.PositiveX);

      module.ListenOptions.OnBindingFound = (action, bindingSource) => {
        // Any non-keyboard source, or Escape, stops listening, calls the cancel callback and
        // returns false, so nothing is bound.
        if(!(bindingSource is KeyBindingSource) || bindingSource == new KeyBindingSource(Key.Escape)){
          // Cancel rebinding on actions like Pause Menu
          MDebug.Log("[CONTROLLER SUPPORT] Cancelling rebinding on: "+action.Name);
          action.StopListeningForBinding();
          module.cancelRebindCallback();
          return false;
        }
        // Only the first key of the found control is kept. Any further keys in the combination are
        // ignored.
        Key foundKey = (bindingSource as KeyBindingSource).Control.GetInclude(0);
        // The action's own entry is skipped, so pressing its current key again is accepted.
        // Example: Fly Up holds Up Arrow; while rebinding Fire, pressing Up Arrow matches that
        // entry and returns false without stopping the listen.
        foreach(var entry in module.currentKeys){
          if(entry.Key == action){
            continue;
          }
          if(foundKey == entry.Value){
            MDebug.Log("[CONTROLLER SUPPORT] Rejecting rebinding on: "+action.Name+" because key is already used");
            return false;
          }
        }
        MDebug.Log("[CONTROLLER SUPPORT] Binding found for "+action.Name+" with key: "+foundKey);
        // Returning true lets InControl add the binding, which fires OnBindingAdded. Listening is
        // stopped on the next frame, and the resulting bindings are then logged.
        AnimationHelper.playOnNextFrame(GameController.instance, () => {
          action.StopListeningForBinding();
          MDebug.Log("[CONTROLLER SUPPORT] Resulting bindings for key: "+action.Name);
          foreach(var binding in action.Bindings){
            MDebug.Log(binding.Name);
          }
        });
        return true;
      };

      module.ListenOptions.OnBindingAdded += (action, binding) => {
        // add new bindings to keyboard bindings
        if(binding as KeyBindingSource != null){
          Debug.Log("[CONTROLLER SUPPORT] Binding added... " + binding.DeviceName + ": " + binding.Name);
          Key newKey = (binding as KeyBindingSource).Control.GetInclude(0);
          module.currentKeys[action] = newKey;
          PlayerPrefs.SetString(action.Name+"_key", newKey.ToString() );
          module.keyRebindCallback( newKey );
        }
      };

      module.ListenOptions.OnBindingRejected += (action, binding, reason) => {
        Debug.Log("[CONTROLLER SUPPORT] Binding rejected... " + reason);
      };

      // InControl itself allows one key on several actions. The only conflict check is the
      // currentKeys scan above, so keys outside that map, such as Tab or I, are not guarded.
      module.ListenOptions.AllowDuplicateBindingsPerSet = true;

      return module;
    }

    /// <summary>
    /// Adds the manager's arcade keys alongside the existing bindings. They are not entered in
    /// currentKeys, so rebinding conflict checks ignore them. Called from bootstrapDidComplete when
    /// ConfigurationController.PaxMode is set.
    /// </summary>
    public void AddPaxArcadeKeys(ControllerSupportManager manager){
      MDebug.Log("Adding PAX arcade keys");
      Fire.AddDefaultBinding( manager.arcadeFireKey  );
      UISubmit.AddDefaultBinding( manager.arcadeFireKey  );

      FlyUp   .AddDefaultBinding( manager.arcadeUpKey    );
      FlyDown .AddDefaultBinding( manager.arcadeDownKey  );
      FlyLeft .AddDefaultBinding( manager.arcadeLeftKey  );
      FlyRight.AddDefaultBinding( manager.arcadeRightKey );
    }


    /// <summary>
    /// The action must have an entry in currentKeys, or the indexer throws. The binding for its
    /// current key is replaced by the next key the listen callbacks accept.
    /// </summary>
    public void RebindKey(PlayerAction action, System.Action<Key> onResult, System.Action onCancel){
      keyRebindCallback = onResult;
      cancelRebindCallback = onCancel;
      action.ListenForBindingReplacing( new KeyBindingSource(currentKeys[action]) );
    }
  }

  /// <summary>
  /// Null between OnDisable and the next OnEnable. The properties below dereference it without a
  /// check.
  /// </summary>
  public InputModuleActions PlayerActions { get; private set; }
  public bool ControllerIsPluggedIn { get; private set; }

  public InputType LastInputType { get; private set; }

  /// <summary>
  /// Starts as Keyboard and is only ever given Keyboard or Controller, so it keeps the last
  /// non-mouse type while the mouse is in use.
  /// </summary>
  public InputType LastNonMouseInputType { get; private set; }

  public Key arcadeFireKey;
  public Key arcadeUpKey;
  public Key arcadeDownKey;
  public Key arcadeLeftKey;
  public Key arcadeRightKey;

  /// <summary>
  /// Separate flags, but SetFireButtonMode and OnEnable always set both together from the single
  /// "ReverseFire" preference.
  /// </summary>
  public bool reverseFireGamepadButton;
  public bool reverseFireKey;

  public bool fireIsReversed {
    get{
      switch(LastNonMouseInputType){
        case InputType.Controller : return reverseFireGamepadButton;
        case InputType.Keyboard    : return reverseFireKey;
        default                    : return false;
      }
    }
  }

  /// <summary>
  /// When reversed, the press event is reported on release. Example: last input is keyboard,
  /// reverseFireKey is true and Space is released this frame, so this returns true.
  /// </summary>
  public bool fireWasPressed{
    get{
      switch(LastInputType){
        case InputType.Controller    : return (!reverseFireGamepadButton && PlayerActions.Fire.WasPressed) || (reverseFireGamepadButton && PlayerActions.Fire.WasReleased);
        case InputType.Keyboard      : return (!reverseFireKey && PlayerActions.Fire.WasPressed) || (reverseFireKey && PlayerActions.Fire.WasReleased);
        case InputType.MouseOrTouch  : return PlayerActions.Fire.WasPressed;
      }
      return false;
    }
  }

  public bool fireIsPressed{
    get{
      switch(LastInputType){
        // The != acts as XOR. With reversal on and Fire not held, this returns true, so "pressed"
        // means the button is up.
        case InputType.Controller    : return reverseFireGamepadButton != PlayerActions.Fire.IsPressed;
        case InputType.Keyboard      : return reverseFireKey != PlayerActions.Fire.IsPressed;
        case InputType.MouseOrTouch  : return PlayerActions.Fire.IsPressed;
      }
      return false;
    }
  }

  /// <summary>
  /// Mirrors fireWasPressed: when reversed, a physical press reports a release.
  /// </summary>
  public bool fireWasReleased{
    get{
      switch(LastInputType){
        case InputType.Controller    : return (!reverseFireGamepadButton && PlayerActions.Fire.WasReleased) || (reverseFireGamepadButton && PlayerActions.Fire.WasPressed);
        case InputType.Keyboard      : return (!reverseFireKey && PlayerActions.Fire.WasReleased) || (reverseFireKey && PlayerActions.Fire.WasPressed);
        case InputType.MouseOrTouch  : return PlayerActions.Fire.WasReleased;
      }
      return false;
    }
  }

  public float autoFireStartDelay = .5f;

  private MoveDirection lastNavDirection = MoveDirection.None;
  /// <summary>
  /// Cached so the direction is computed at most once per frame, however many callers read it.
  /// </summary>
  private MoveDirection _currentNavDirection = MoveDirection.None;
  int lastNavCheckFrame = -1;

  /// <summary>
  /// Sums UINavigate and, unless a scroll panel is active, Scroll. On keyboard with magnitude under
  /// 0.5 (squared 0.25), it falls back to Fly, so rebound fly keys also navigate. A direction needs
  /// its axis above 0.5 and strictly larger than the other. (0.6, 0.7) gives Up; (0.6, 0.6) gives
  /// None.
  /// </summary>
  public MoveDirection currentNavDirection {
    get{
      if(Time.frameCount != lastNavCheckFrame){
        lastNavCheckFrame = Time.frameCount;
        _currentNavDirection = MoveDirection.None;
        Vector2 v = PlayerActions.UINavigate.Value;
        if(!PanelUINavigation.scrollPanelActive){
          v += PlayerActions.Scroll.Value;
        }
        if(LastInputType == InputType.Keyboard && v.sqrMagnitude < .25f){
          v = PlayerActions.Fly.Value;
        }
        float x = Mathf.Abs(v.x);
        float y = Mathf.Abs(v.y);
        if( v.y >  .5f && y > x  )_currentNavDirection = MoveDirection.Up   ;
        if( v.y < -.5f && y > x  )_currentNavDirection = MoveDirection.Down ;
        if( v.x < -.5f && x > y  )_currentNavDirection = MoveDirection.Left ;
        if( v.x >  .5f && x > y  )_currentNavDirection = MoveDirection.Right;
      }
      return _currentNavDirection;
    }
  }

  /// <summary>
  /// lastNavDirection is sampled at end of frame, so this is true only on frames where the
  /// direction differs from the previous frame's, such as the first frame a stick is pushed.
  /// </summary>
  public bool navDirectionChanged{ get{ return currentNavDirection != lastNavDirection; } }

  public bool discreteFly{get {
    return PlayerActions.FlyDiscreteLeft .IsPressed ||
      PlayerActions.FlyDiscreteRight.IsPressed ||
      PlayerActions.FlyDiscreteUp   .IsPressed ||
      PlayerActions.FlyDiscreteDown .IsPressed;    
  }}

  /// <summary>
  /// Updated only while Fly is non-zero, so after release it keeps whether the last movement came
  /// from the d-pad or keys.
  /// </summary>
  public bool lastFlyWasDiscrete;

  public bool discreteUINav {get {
    return PlayerActions.UIDiscreteLeft .IsPressed ||
      PlayerActions.UIDiscreteRight.IsPressed ||
      PlayerActions.UIDiscreteUp   .IsPressed ||
      PlayerActions.UIDiscreteDown .IsPressed;    
  }}

  public bool lastUINavWasDiscrete;

  public float scrollWheelEventInterval = 0.3f;
  float lastScrollWheelEventTime = 0.0f;

  /// <summary>
  /// True for scrollWheelEventInterval seconds (0.3 by default) after the last frame with wheel
  /// movement.
  /// </summary>
  public bool usingScrollWheel{
    get{
      return Time.time < lastScrollWheelEventTime + scrollWheelEventInterval;
    }
  }

  public bool IsActiveDeviceAppleTvRemote { get; private set; }

  #region Monobehaviour

  /// <summary>
  /// Starts as mouse input with no controller. Keyboard is the initial non-mouse type that
  /// fireIsReversed uses.
  /// </summary>
  void Awake() {
    ControllerIsPluggedIn = false;
    LastInputType = InputType.MouseOrTouch;
    LastNonMouseInputType = InputType.Keyboard;
    standaloneInput = InputModule.GetComponent<StandaloneInputModule>();
  }

  Coroutine updateCoroutine;

  /// <summary>
  /// Each enable builds a new action set, so saved keys are reloaded. The reverse-fire preference
  /// is read after the coroutine starts, before its first loop body runs.
  /// </summary>
  void OnEnable() {
    PlayerActions = InputModuleActions.CreateWithDefaultBindings();
    if(InputModule != null) {
      InputModule.SubmitAction = PlayerActions.UISubmit;
      InputModule.CancelAction = PlayerActions.UICancel;
      InputModule.MoveAction = PlayerActions.Fly;
    }

    InputManager.OnActiveDeviceChanged += OnActiveDeviceChanged;
    // Called once by hand so the device state is set before any change event arrives.
    OnActiveDeviceChanged(InputManager.ActiveDevice);

    updateCoroutine = StartCoroutine(UpdateCoroutine());
    reverseFireGamepadButton = reverseFireKey = PlayerPrefs.GetInt("ReverseFire", 0) == 1;
  }

  private void bootstrapDidComplete(){
    if(ConfigurationController.PaxMode){
      PlayerActions.AddPaxArcadeKeys(this);
    }
  }

  /// <summary>
  /// Destroys the set and detaches it from the input module, so the next OnEnable starts from a
  /// fresh set.
  /// </summary>
  void OnDisable() {
    PlayerActions.Destroy();
    PlayerActions = null;
    if(InputModule != null) {
      InputModule.SubmitAction = null;
      InputModule.CancelAction = null;
      InputModule.MoveAction = null;
    }

    InputManager.OnActiveDeviceChanged -= OnActiveDeviceChanged;
    if(updateCoroutine != null) {
      StopCoroutine(updateCoroutine);
      updateCoroutine = null;
    }
  }

  private ulong prevInputTick;

  private GraphicRaycaster raycaster;
  private PointerEventData lastPointerEvent;
  private float lastpointereventtime;

  /// <summary>
  /// Runs once per frame while enabled. It checks devices, classifies input, updates mouse
  /// handling, raises the change event, then samples the nav direction at end of frame.
  /// </summary>
  IEnumerator UpdateCoroutine() {
    while(true) {
      CheckIsControllerPluggedIn();

      InputType newInputType;
      if (PlayerActions.LastInputType == BindingSourceType.KeyBindingSource) {
        newInputType = InputType.Keyboard;
      } else if (PlayerActions.LastInputType == BindingSourceType.MouseBindingSource) {
        newInputType = InputType.MouseOrTouch;
      } else if (PlayerActions.LastInputType == BindingSourceType.DeviceBindingSource) {
        newInputType = InputType.Controller;
      } else {
        newInputType = InputType.MouseOrTouch;
      }

      // The Unity null check also becomes true after the raycaster is destroyed, so a new one is
      // looked up.
      if(!raycaster){
        raycaster = GameObject.FindObjectOfType<GraphicRaycaster>();
      }
      {
        var allowMouse = newInputType == InputType.MouseOrTouch;
        if(raycaster){
          raycaster.enabled = allowMouse;
        }
        // allowMouseInput still holds the previous frame's value, so the selection is cleared only
        // on the frame input leaves the mouse.
        if(!allowMouse && InputModule.allowMouseInput){
          InputModule.ClearSelectionPublic();
        }
        InputModule.allowMouseInput = allowMouse;
      }

      // The event fires before LastInputType changes, so handlers reading LastInputType still see
      // the old type.
      if(LastInputType != newInputType && InputTypeChanged != null) {
        InputTypeChanged(newInputType);
      }

      LastInputType = newInputType;

      if(newInputType != InputType.MouseOrTouch){
        LastNonMouseInputType = newInputType;
      }

      var tick = PlayerActions.LastInputTypeChangedTick;
      // Attract mode stops whenever the set's last-input-type tick advances.
      if(tick>prevInputTick){
        prevInputTick = tick;
        AttractMode.Stop();
      }

      if( Input.mouseScrollDelta.y != 0 ){
        lastScrollWheelEventTime = Time.time;
      }

      if( PlayerActions.Fly.Vector != Vector2.zero ){
        lastFlyWasDiscrete = discreteFly;
      }

      if( PlayerActions.UINavigate.Vector != Vector2.zero ){
        lastUINavWasDiscrete = discreteUINav;
      }

      // Sampling after rendering makes lastNavDirection hold this frame's direction. Readers in
      // the next frame then compare against it, and the null yield resumes the loop on that frame.
      yield return new WaitForEndOfFrame();
      lastNavDirection = currentNavDirection;
      yield return null;
    }
  }

  /// <summary>
  /// Applies one setting to both gamepad and keyboard and saves it as 1 or 0 under "ReverseFire".
  /// </summary>
  public void SetFireButtonMode(bool reversed){
    reverseFireGamepadButton = reverseFireKey = reversed;
    PlayerPrefs.SetInt("ReverseFire",reversed ? 1 : 0);
  }

  /// <summary>
  /// Negative infinity makes the first call check immediately.
  /// </summary>
  float lastControllerCheckTime = -Mathf.Infinity;
  void CheckIsControllerPluggedIn() {
    // Only check once every 5 seconds to save CPU
    if(Time.realtimeSinceStartup - lastControllerCheckTime < 5f) {
      return;
    }

    ReadOnlyCollection<InputDevice> inputDevices = InputManager.Devices;
    int count = inputDevices.Count;
    bool foundController = false;
    for(int i = 0; i < count; ++i) {
      string deviceName = inputDevices[i].Name.ToLower();
      // Any device whose lower-cased name contains neither "keyboard" nor "mouse" counts as a
      // controller.
      if(!deviceName.Contains("keyboard") && !deviceName.Contains("mouse")) {
        foundController = true;
        break;
      }
    }

    ControllerIsPluggedIn = foundController;
    lastControllerCheckTime = Time.realtimeSinceStartup;
  }

  /// <summary>
  /// Resets the flag to false on every active-device change, including the initial call from
  /// OnEnable.
  /// </summary>
  void OnActiveDeviceChanged(InputDevice newActiveDevice) {
    IsActiveDeviceAppleTvRemote = false;
  }

  #endregion
}
