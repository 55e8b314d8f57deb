/*
 * Drives the cave's first-person camera from touch input. A tap raycasts for an interaction, a
 * drag past a threshold turns the view, and a lock eases the view toward a target. Each frame,
 * Update either damps toward the locked angle or advances a small touch state machine. That
 * machine goes from None to Held, then to a tap or to Dragging. Lock and Unlock also hide and show
 * the HUD back button, and Unlock hands control back to touch input.
 */
using EvnoVia;
using UnityEngine;

namespace EvnoVia.Cave
{
    public class FirstPersonPlayer : Singleton<FirstPersonPlayer>
    {
        private enum TouchPhase
        {
            None,
            Locked,
            Held,
            Dragging
        }
        
        [SerializeField]
        public float _DragThreshold = 2.0f;

        [SerializeField]
        public float _DragScale = 1.0f;

        [SerializeField]
        public float _SmoothTime = 1.0f;

        private TouchPhase _TouchPhase;
        private Vector2 _TouchStartPosition;
        private Vector3 _DragStartAngle;
        private Vector3 _LockedAngle;
        private Vector3 _AngularVelocity;  

        public void Lock(Transform target)
        {
            Singleton<GameHud>.Instance.Hide();
            _TouchPhase = TouchPhase.Locked;
            // Yaw and pitch come from the direction from this player to the target; roll is
            // dropped later by SmoothDamp.
            _LockedAngle = Quaternion.LookRotation(target.position - transform.position).eulerAngles;
        }

        public void Unlock()
        {
            Singleton<GameHud>.Instance.Show();
            _TouchPhase = TouchPhase.None;
        }

        private void Update()
        {
            if (_TouchPhase == TouchPhase.Locked)
                SmoothDamp(_LockedAngle);
            else
                UpdateTouchControls();
        }

        private void UpdateTouchControls()
        {
            var TouchStatus = TouchInput.GetStatus();
            // A touch that begins over UI does not start a hold, so pressing a button does not
            // also interact with the world.
            if (TouchStatus.State == TouchState.Began && !TouchStatus.IsOverUI)
            {
                _TouchPhase = TouchPhase.Held;
                _TouchStartPosition = TouchStatus.Position;
            }
            else if (_TouchPhase == TouchPhase.Held)
            {
                // Any state other than Held ends the touch as a tap at its start position, because
                // it never moved past the drag threshold.
                if (TouchStatus.State != TouchState.Held)
                {
                    _TouchPhase = TouchPhase.None;
                    Interact(_TouchStartPosition);
                }
                else if ((TouchStatus.Position - _TouchStartPosition).sqrMagnitude > _DragThreshold * _DragThreshold)
                {
                    // The angle is captured once, so Drag applies the total offset from the touch
                    // start rather than adding to it every frame.
                    _DragStartAngle = transform.localEulerAngles;
                    _TouchPhase = TouchPhase.Dragging;
                }
            }
            else if (_TouchPhase == TouchPhase.Dragging)
            {
                if (TouchStatus.State == TouchState.Held)
                {
                    Drag(TouchStatus.Position - _TouchStartPosition);
                }
                else
                {
                    _TouchPhase = TouchPhase.None;
                }
            }
        }

        private void Interact(Vector2 touchPosition)
        {
            var Ray = Camera.main.ScreenPointToRay(touchPosition);
            RaycastHit Hit;
            Physics.Raycast(Ray, out Hit, Mathf.Infinity, LayerMask.GetMask("InteractiveElement"));
            // If nothing on the InteractiveElement layer is hit, Hit.collider is null and the tap
            // does nothing.
            if (Hit.collider)
            {
                var Interaction = Hit.collider.gameObject.GetComponent<Interaction>();
                if (Interaction.Valid)
                    Interaction.Activate();
            }
        }

        private void Drag(Vector2 touchDelta)
        {
            // With _DragScale 1, moving 10 units right adds 10 degrees of yaw and moving 10 units
            // up subtracts 10 degrees of pitch. Roll stays at zero.
            transform.localEulerAngles = new Vector3(
                _DragStartAngle.x - touchDelta.y * _DragScale,
                _DragStartAngle.y + touchDelta.x * _DragScale,
                0.0f);
        }

        private void SmoothDamp(Vector3 targetAngle)
        {
            // SmoothDampAngle turns the short way across 0/360. _AngularVelocity keeps the
            // per-axis speed between frames.
            transform.localEulerAngles = new Vector3(
                Mathf.SmoothDampAngle(transform.localEulerAngles.x, targetAngle.x, ref _AngularVelocity.x, _SmoothTime),
                Mathf.SmoothDampAngle(transform.localEulerAngles.y, targetAngle.y, ref _AngularVelocity.y, _SmoothTime),
                0.0f);
        }
    }
}
