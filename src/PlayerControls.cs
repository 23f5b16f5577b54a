/*
 * Builds two action maps in code: Player1 for movement and a fire button, and Player for looking
 * and a north button. Enable and Disable switch both maps together. Each action gets one binding
 * path at construction, and Move also gets a WASD composite. The nested structs hold only a
 * reference back to the owner and hand out its actions and map, so a new one can be made on every
 * read.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Input System wrapper in the shape Unity generates from the PlayerControls actions asset.
/// </summary>
public class PlayerControls : IDisposable
{
    private readonly InputActionMap m_Player1;
    private readonly InputAction m_Player1_Move;
    private readonly InputAction m_Player1_Fire1;
    private readonly InputActionMap m_Player;
    private readonly InputAction m_Player_MouseView;
    private readonly InputAction m_Player_Rsthick;
    private readonly InputAction m_Player_Triangle;

    public PlayerControls()
    {
        // Player1
        m_Player1 = new InputActionMap("Player1");
        m_Player1_Move = m_Player1.AddAction("Move", InputActionType.Value, "<Gamepad>/leftStick");
        // With the stick and this composite both bound, the action reports whichever control is
        // actuated further, so either one can steer.
        m_Player1_Move.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w")
            .With("Down", "<Keyboard>/s")
            .With("Left", "<Keyboard>/a")
            .With("Right", "<Keyboard>/d");
        m_Player1_Fire1 = m_Player1.AddAction("Fire1", InputActionType.Button, "<Gamepad>/buttonEast");
        // Player
        m_Player = new InputActionMap("Player");
        m_Player_MouseView = m_Player.AddAction("MouseView", InputActionType.Value, "<Mouse>/delta");
        m_Player_Rsthick = m_Player.AddAction("Rsthick", InputActionType.Value, "<Gamepad>/rightStick");
        m_Player_Triangle = m_Player.AddAction("Triangle", InputActionType.Button, "<Gamepad>/buttonNorth");
    }

    public void Dispose()
    {
        // The maps and actions stay in place, only disabled, so a disposed wrapper can be enabled
        // again.
        Disable();
    }

    public void Enable()
    {
        m_Player1.Enable();
        m_Player.Enable();
    }

    public void Disable()
    {
        m_Player1.Disable();
        m_Player.Disable();
    }

    public Player1Actions Player1 => new Player1Actions(this);
    public struct Player1Actions
    {
        private PlayerControls m_Wrapper;
        public Player1Actions(PlayerControls wrapper) { m_Wrapper = wrapper; }
        public InputAction Move => m_Wrapper.m_Player1_Move;
        public InputAction Fire1 => m_Wrapper.m_Player1_Fire1;
        public InputActionMap Get() { return m_Wrapper.m_Player1; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
    }

    public PlayerActions Player => new PlayerActions(this);
    public struct PlayerActions
    {
        private PlayerControls m_Wrapper;
        public PlayerActions(PlayerControls wrapper) { m_Wrapper = wrapper; }
        public InputAction MouseView => m_Wrapper.m_Player_MouseView;
        public InputAction Rsthick => m_Wrapper.m_Player_Rsthick;
        public InputAction Triangle => m_Wrapper.m_Player_Triangle;
        public InputActionMap Get() { return m_Wrapper.m_Player; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
    }
}
