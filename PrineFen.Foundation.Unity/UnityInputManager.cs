/*
 * Gives the app one per-frame touch pipeline: Update reads Input.touches into a shared GestureInfo
 * and passes that same object to every enabled recognizer. All four recognizer kinds are one
 * class, told apart by their kind and the limits the Create methods fill in. A recognizer resets
 * when a gesture begins and, once it has ended, failed or been cancelled, ignores the rest of that
 * gesture. Its Delegate hears only the states set through Recognize, other than Failed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Reads the screen touches each frame and hands them to its gesture recognizers. A recognizer
    /// whose owner is a GameObject only listens while that object is active in the hierarchy.
    /// </summary>
    internal class UnityInputManager : UnityServiceManager, IInputManager
    {
        /// <summary>
        /// The only removal is of recognizers whose GameObject owner has been destroyed; other
        /// owners keep theirs for the life of the manager.
        /// </summary>
        private readonly List<GestureRecognizer> _recognizers = new List<GestureRecognizer>();
        /// <summary>
        /// One GestureInfo is shared by all recognizers and carries state between frames, so it is
        /// read once per frame before any recognizer runs.
        /// </summary>
        private readonly GestureInfo _info = new GestureInfo();
        private bool _enabled = true;

        public override string Name { get { return "InputManager"; } }

        public bool Enabled { get { return _enabled; } set { _enabled = value; } }

        public ITapGestureRecognizer CreateTapRecognizer(int numberOfTouchesRequired, object owner = null)
        {
            // Defaults: the touches may drift 20 pixels and must lift within half a second.
            return Add(new GestureRecognizer(GestureKind.Tap, owner) { NumberOfTouchesRequired = numberOfTouchesRequired, MaximumTouchOffset = 20f, MaximumTouchDuration = 0.5f });
        }

        public ILongPressGestureRecognizer CreateLongPressRecognizer(object owner = null)
        {
            // It must be held half a second within 20 pixels of the start before it starts.
            return Add(new GestureRecognizer(GestureKind.LongPress, owner) { NumberOfTouchesRequired = 1, MaximumTouchOffset = 20f, MinimumPressDuration = 0.5f });
        }

        public IPanGestureRecognizer CreatePanRecognizer(int minimumNumberOfTouches, int maximumNumberOfTouches, object owner = null)
        {
            return Add(new GestureRecognizer(GestureKind.Pan, owner) { MinimumNumberOfTouches = minimumNumberOfTouches, MaximumNumberOfTouches = maximumNumberOfTouches, MaximumTouchesDistance = float.MaxValue });
        }

        public IPinchGestureRecognizer CreatePinchRecognizer(object owner = null)
        {
            return Add(new GestureRecognizer(GestureKind.Pinch, owner));
        }

        private GestureRecognizer Add(GestureRecognizer recognizer)
        {
            _recognizers.Add(recognizer);
            return recognizer;
        }

        private void Update()
        {
            // Recognizers whose owner object has been destroyed are dropped.
            _recognizers.RemoveAll(r => r.Owner is GameObject && (GameObject)r.Owner == null);
            if (_recognizers.Count == 0 || !_enabled || !_info.Read())
                return;
            // A copy is walked so a Delegate may create recognizers without breaking the loop; a
            // new one is first processed on the next frame.
            foreach (var recognizer in _recognizers.ToArray())
            {
                var ownerGo = recognizer.Owner as GameObject;
                if (recognizer.Enabled && (ownerGo == null || ownerGo.activeInHierarchy))
                    recognizer.Process(_info);
            }
        }

        private enum GestureKind { Tap, LongPress, Pan, Pinch }

        /// <summary>The touches of the current gesture: from the first touch down to the last touch up.</summary>
        private class GestureInfo : IGestureInfo
        {
            private readonly List<GestureTouchPosition> _touches = new List<GestureTouchPosition>();

            public GestureTouchPosition StartPoint { get; private set; }
            public GestureTouchPosition CenterPoint { get; private set; }
            public GesturePhaseId Phase { get; private set; }
            public GestureInputSourceId InputSource { get { return GestureInputSourceId.Touchpad; } }
            public float TimeSinceStarted { get; private set; }
            public bool IsContinuous { get { return Phase == GesturePhaseId.Updated; } }
            public int TouchCount { get { return _touches.Count; } }
            public int MaxTouchCount { get; private set; }

            public GestureTouchPosition GetTouch(int touchId) { return _touches[touchId]; }

            public IEnumerator<GestureTouchPosition> GetEnumerator() { return _touches.GetEnumerator(); }

            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

            /// <summary>Takes this frame's touches; false when no gesture is going on.</summary>
            public bool Read()
            {
                var touches = Input.touches;
                if (touches.Length == 0 && _touches.Count == 0)
                {
                    Phase = GesturePhaseId.Undefined;
                    return false;
                }
                if (touches.Length == 0)
                {
                    // The last frame's positions are kept for the end of the gesture.
                    Phase = GesturePhaseId.Ended;
                    _touches.Clear();
                    return true;
                }
                var began = _touches.Count == 0;
                var center = new GestureTouchPosition();
                for (var i = 0; i < touches.Length; i++)
                {
                    // On the first frame LastX and LastY equal the position, so the center has not
                    // moved; later each index is paired with its earlier touch, and a newly added
                    // finger starts with no movement.
                    var last = i < _touches.Count && !began ? _touches[i] : new GestureTouchPosition { X = touches[i].position.x, Y = touches[i].position.y };
                    var touch = new GestureTouchPosition { X = touches[i].position.x, Y = touches[i].position.y, LastX = last.X, LastY = last.Y };
                    if (i < _touches.Count) _touches[i] = touch; else _touches.Add(touch);
                    // The center is the mean of the touches: touches at (0,0) and (100,40) give
                    // (50,20).
                    center.X += touch.X / touches.Length; center.Y += touch.Y / touches.Length;
                    center.LastX += touch.LastX / touches.Length; center.LastY += touch.LastY / touches.Length;
                }
                // Drops the entries past this frame's count, so lifting fingers shortens the list
                // from its end.
                _touches.RemoveRange(touches.Length, _touches.Count - touches.Length);
                Phase = began ? GesturePhaseId.Began : GesturePhaseId.Updated;
                // Time is summed from each later frame's deltaTime, so after three frames of 0.2 s
                // it reads 0.4, the Began frame counting zero.
                TimeSinceStarted = began ? 0 : TimeSinceStarted + Time.deltaTime;
                // MaxTouchCount remembers the most fingers seen, so a two-finger tap still counts
                // as two when the fingers lift one at a time.
                MaxTouchCount = began ? touches.Length : Math.Max(MaxTouchCount, touches.Length);
                if (began)
                    StartPoint = center;
                CenterPoint = center;
                return true;
            }

            /// <summary>
            /// Straight-line distance from the start center to the current one: from (0,0) to
            /// (30,40) it is 50.
            /// </summary>
            public float Moved { get { return Distance(StartPoint.X, StartPoint.Y, CenterPoint.X, CenterPoint.Y); } }

            public static float Distance(float x1, float y1, float x2, float y2)
            {
                return (float)Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
            }
        }

        /// <summary>
        /// One recognizer for every kind: a tap ends on release within its time and offset, a long
        /// press starts after being held still, a pan starts on movement, a pinch follows two touches.
        /// Delegate is called on each state it reaches.
        /// </summary>
        private class GestureRecognizer : ITapGestureRecognizer, ILongPressGestureRecognizer, IPanGestureRecognizer, IPinchGestureRecognizer
        {
            private readonly GestureKind _kind;
            private IGestureRecognizer _requiredToFail;
            private float _startDistance, _startAngle;

            public GestureRecognizer(GestureKind kind, object owner)
            {
                _kind = kind;
                Owner = owner;
                Enabled = true;
            }

            public object Owner { get; private set; }
            public bool Enabled { get; set; }
            public GestureRecognizerStateId State { get; private set; }
            public IGestureInfo TouchInfo { get; private set; }
            public Action<IGestureRecognizer> Delegate { get; set; }
            public int NumberOfTouchesRequired { get; set; }
            public float MaximumTouchOffset { get; set; }
            public float MaximumTouchDuration { get; set; }
            public float MinimumPressDuration { get; set; }
            public int MinimumNumberOfTouches { get; set; }
            public int MaximumNumberOfTouches { get; set; }
            public float MaximumTouchesDistance { get; set; }
            public float Scale { get; private set; }
            public float Velocity { get; private set; }
            public float Angle { get; private set; }

            public void RequireGestureRecognizerToFail(IGestureRecognizer other)
            {
                _requiredToFail = other;
            }

            public void Reset()
            {
                State = GestureRecognizerStateId.Ready;
                Scale = 1;
                Velocity = 0;
                Angle = 0;
            }

            internal void Process(GestureInfo info)
            {
                TouchInfo = info;
                // Every new gesture resets the recognizer, which is how a failed or ended one
                // becomes usable again.
                if (info.Phase == GesturePhaseId.Began)
                    Reset();
                // A gesture that has failed, ended or been cancelled waits for the next one.
                if (State == GestureRecognizerStateId.Failed || State == GestureRecognizerStateId.Ended || State == GestureRecognizerStateId.Cancelled)
                    return;
                var started = State == GestureRecognizerStateId.Started;
                var ended = info.Phase == GesturePhaseId.Ended;
                switch (_kind)
                {
                    case GestureKind.Tap:
                        // A tap fails as soon as it runs too long or drifts too far; on release it
                        // ends only if the most fingers seen equals the required count, so with
                        // one required a two-finger touch fails.
                        if (info.TimeSinceStarted > MaximumTouchDuration || info.Moved > MaximumTouchOffset)
                            State = GestureRecognizerStateId.Failed;
                        else if (ended)
                            Recognize(info.MaxTouchCount == NumberOfTouchesRequired ? GestureRecognizerStateId.Ended : GestureRecognizerStateId.Failed);
                        break;
                    case GestureKind.LongPress:
                        // Moving too far before the press has started fails it, but once started
                        // it may move freely and later frames leave it Started without a callback;
                        // releasing before it started fails it.
                        if (!started && info.Moved > MaximumTouchOffset)
                            State = GestureRecognizerStateId.Failed;
                        else if (ended)
                            Recognize(started ? GestureRecognizerStateId.Ended : GestureRecognizerStateId.Failed);
                        else if (!started && info.TimeSinceStarted >= MinimumPressDuration)
                            Recognize(GestureRecognizerStateId.Started);
                        break;
                    case GestureKind.Pan:
                        // A pan reports Started again on every frame its center moves and Paused
                        // on still frames once started. Too few touches leave the state untouched.
                        // Too many touches or too wide a spread cancel a running pan and fail one
                        // not yet started, and neither is passed to Delegate.
                        if (ended)
                            Recognize(started ? GestureRecognizerStateId.Ended : GestureRecognizerStateId.Failed);
                        else if (info.TouchCount < MinimumNumberOfTouches)
                            break; // waits for more touches
                        else if (info.TouchCount > MaximumNumberOfTouches || Spread(info) > MaximumTouchesDistance)
                            State = started ? GestureRecognizerStateId.Cancelled : GestureRecognizerStateId.Failed;
                        else if (info.CenterPoint.X != info.CenterPoint.LastX || info.CenterPoint.Y != info.CenterPoint.LastY)
                            Recognize(GestureRecognizerStateId.Started);
                        else if (started)
                            Recognize(GestureRecognizerStateId.Paused);
                        break;
                    case GestureKind.Pinch:
                        // A pinch ends when the gesture ends or a started one no longer has
                        // exactly two touches; one that never started fails then. Before starting,
                        // a single touch waits for a second, and more than two fail it.
                        if (ended || (started && info.TouchCount != 2))
                            Recognize(started ? GestureRecognizerStateId.Ended : GestureRecognizerStateId.Failed);
                        else if (info.TouchCount == 2)
                            Pinch(info, started);
                        else if (info.TouchCount > 2)
                            State = GestureRecognizerStateId.Failed;
                        break;
                }
            }

            private void Pinch(GestureInfo info, bool started)
            {
                var a = info.GetTouch(0);
                var b = info.GetTouch(1);
                // Distance and angle are measured from touch 0 to touch 1, the angle in degrees
                // from Atan2, so from -180 to 180.
                var distance = GestureInfo.Distance(a.X, a.Y, b.X, b.Y);
                var angle = (float)(Math.Atan2(b.Y - a.Y, b.X - a.X) * 180 / Math.PI);
                // The first two-touch frame records the baseline, so Scale starts at 1, Angle at 0
                // and Velocity at 0.
                if (!started)
                {
                    _startDistance = distance;
                    _startAngle = angle;
                }
                // Scale is the ratio to the starting distance: fingers 100 apart that spread to
                // 150 give 1.5; a zero start distance holds it at 1.
                var scale = _startDistance > 0 ? distance / _startDistance : 1;
                // Velocity is the scale change per second: going from 1.0 to 1.5 in a 0.1 s frame
                // gives 5.
                Velocity = Time.deltaTime > 0 ? (scale - Scale) / Time.deltaTime : 0;
                Scale = scale;
                Angle = angle - _startAngle;
                Recognize(GestureRecognizerStateId.Started);
            }

            /// <summary>Distance of the touches from their center, at most.</summary>
            private static float Spread(GestureInfo info)
            {
                var spread = 0f;
                // Twice the largest distance from the center, so for two touches it equals their
                // separation: (0,0) and (60,80) give 100.
                foreach (var touch in info)
                    spread = Math.Max(spread, GestureInfo.Distance(touch.X, touch.Y, info.CenterPoint.X, info.CenterPoint.Y) * 2);
                return spread;
            }

            private void Recognize(GestureRecognizerStateId state)
            {
                // Held back while the recognizer that has to fail first is still recognizing.
                if (_requiredToFail != null && (_requiredToFail.State == GestureRecognizerStateId.Started || _requiredToFail.State == GestureRecognizerStateId.Ended))
                    state = GestureRecognizerStateId.Failed;
                // Since Ended counts as still recognizing, a recognizer whose required one has
                // succeeded fails for the rest of that gesture; Ready, Paused and Failed let it
                // proceed.
                State = state;
                // Failed is never passed on, and Cancelled or a Failed set directly in Process
                // bypass this method, so Delegate only ever sees Started, Paused and Ended.
                if (state != GestureRecognizerStateId.Failed && Delegate != null)
                    Delegate(this);
            }
        }
    }
}
