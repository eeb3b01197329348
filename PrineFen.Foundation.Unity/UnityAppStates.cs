/*
 * Runs a stack of Unity app states in which push, set, pop and pop-all requests are queued rather
 * than run at once. AddStackOperation filters each request by the one-instance-per-type rule,
 * merges it with the last queued request where the two would cancel out, and starts a coroutine
 * worker. The worker waits for the end of the frame and deactivates the top state. It then runs
 * the queue in order, with each state's load, animation and substate coroutines, updates which
 * states are enabled and activates the new top. A proxy lets a state send requests relative to
 * itself, and two subclasses create the states as child objects.
 */
namespace PrineFen.Foundation.Unity
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	internal class UnityAppStateHandle : UnityAsyncOperationSimple, IAppStateHandle
	{
	}

	internal abstract class UnityAppStateManager : MonoBehaviour, IUnityAppStateManager, IAppStateStack
	{
		protected internal abstract UnityAppState CreateState(Type stateType, int stackIndex);

		/// <summary>
		/// Empties the stack top first, running each state's substate-pop and pop-animation
		/// coroutines before removing it. It bypasses the request queue, so it deactivates and
		/// activates nothing and does not recompute which states are enabled.
		/// </summary>
		internal IEnumerator PopAllAnimated(PdaStackOperationId op)
		{
			while (states.Count > 0)
			{
				var currentState = states[states.Count - 1];

				var popSubstateRoutine = currentState.PopSubstates(op);
				if (popSubstateRoutine != null)
				{
					yield return currentState.StartCoroutine(popSubstateRoutine);
				}

				var animRoutine = currentState.PlayPopAnimationInternal(op);
				if (animRoutine != null)
				{
					yield return currentState.StartCoroutine(animRoutine);
				}

				this.PopState(currentState, op);
			}
		}

		/// <summary>
		/// One queued request. ReferenceState is the state the request is relative to; a null
		/// reference makes Set, Pop and PopAll clear the whole stack first. Of the public calls,
		/// only pushes fill StateHandle.
		/// </summary>
		private struct PdaStackOperation
		{
			public PdaStackOperationId Operation;
			public Type StateType;
			public StateArgs Args;
			public UnityAppState ReferenceState;
			public UnityAppStateHandle StateHandle;
		}

		private void Awake()
		{
			console = UnityAppRoot.GetAppStateContext().Console;
		}

		private void OnEnable()
		{
			// AddStackOperation does not start the worker while the behaviour is disabled, so
			// queued requests are resumed here. Otherwise the top state, deactivated in OnDisable,
			// is activated again.
			if (stackOperations.Count > 0)
			{
				StartCoroutine(ProcessStackOperations());
			}
			else if (states.Count > 0)
			{
				UnityAppState topState = states[states.Count - 1];
				topState.Activate();
			}
		}

		private void OnDisable()
		{
			// Deactivates the top state; the engine already reports the behaviour as not active and
			// enabled here.
			if (states.Count > 0)
			{
				UnityAppState topState = states[states.Count - 1];
				topState.Deactivate();
			}
		}

		public event EventHandler<StateManagerEventArgs> StatePushed
		{
			add { _statePushed += value; }
			remove { _statePushed -= value; }
		}

		public event EventHandler<StateManagerEventArgs> StatePopped
		{
			add { _statePopped += value; }
			remove { _statePopped -= value; }
		}

		public IAppStateStack States
		{
			get { return this; }
		}

		public IAppState ActiveState
		{
			get { return Peek(); }
		}

		public IAppStateHandle PushState<T>(StateArgs args) where T : class, IAppState
		{
			// The current top becomes the reference, so a later Pop or Set relative to that same
			// state can merge with this request. The handle is cancelled if the request is dropped
			// and completes when the pushed state is popped.
			var handle = new UnityAppStateHandle();

			var referenceState = states.Count > 0 ? states[states.Count - 1] : null;
			AddStackOperation(new PdaStackOperation
			{
				Operation = PdaStackOperationId.Push,
				Args = args,
				StateType = typeof(T),
				ReferenceState = referenceState,
				StateHandle = handle
			});

			return handle;
		}

		public IAppStateHandle PushState(Type stateType, StateArgs args)
		{
			var handle = new UnityAppStateHandle();

			var referenceState = states.Count > 0 ? states[states.Count - 1] : null;
			this.AddStackOperation(new PdaStackOperation
			{
				Operation = PdaStackOperationId.Push,
				Args = args,
				StateType = stateType,
				ReferenceState = referenceState,
				StateHandle = handle
			});

			return handle;
		}

		/// <summary>
		/// With no reference, running this pops every state and creates the new one at stack index
		/// 1. No handle is created.
		/// </summary>
		public void SetState<T>(StateArgs args) where T : class, IAppState
		{
			AddStackOperation(new PdaStackOperation
			{
				Operation = PdaStackOperationId.Set,
				Args = args,
				StateType = typeof(T)
			});
		}

		public void SetState(Type stateType, StateArgs args)
		{
			this.AddStackOperation(new PdaStackOperation
			{
				Operation = PdaStackOperationId.Set,
				Args = args,
				StateType = stateType
			});
		}

		/// <summary>
		/// Cancels the handles of any queued requests and replaces them all with this one, which
		/// empties the stack when it runs.
		/// </summary>
		public void PopAll()
		{
			this.AddStackOperation(new PdaStackOperation
			{
				Operation = PdaStackOperationId.PopAll
			});
		}

		/// <summary>
		/// A push still lands on top of the stack when it runs, whatever lies above the reference.
		/// The reference only decides whether it merges with queued requests.
		/// </summary>
		public IAppStateHandle PushState(Type stateType, UnityAppState referenceState, StateArgs args)
		{
			var handle = new UnityAppStateHandle();
			AddStackOperation(new PdaStackOperation
			{
				Operation = PdaStackOperationId.Push,
				Args = args,
				StateType = stateType,
				ReferenceState = referenceState,
				StateHandle = handle
			});

			return handle;
		}

		/// <summary>
		/// When run, this pops everything above referenceState, plays the reference's pop
		/// coroutines and creates the new state with the reference's stack index. The reference is
		/// removed only after the new state has loaded.
		/// </summary>
		public void SetState(Type stateType, UnityAppState referenceState, StateArgs args)
		{
			AddStackOperation(new PdaStackOperation
			{
				Operation = PdaStackOperationId.Set,
				Args = args,
				StateType = stateType,
				ReferenceState = referenceState
			});
		}

		/// <summary>
		/// When run, the states above referenceState are popped without animation, then the
		/// reference itself after its substate and pop-animation coroutines.
		/// </summary>
		public void PopState(UnityAppState referenceState)
		{
			AddStackOperation(new PdaStackOperation
			{
				Operation = PdaStackOperationId.Pop,
				ReferenceState = referenceState
			});
		}

		/// <summary>
		/// With a non-null reference, running this pops only the states above it and keeps the
		/// reference; a null reference empties the stack.
		/// </summary>
		public void PopAll(UnityAppState referenceState)
		{
			AddStackOperation(new PdaStackOperation
			{
				Operation = PdaStackOperationId.PopAll,
				ReferenceState = referenceState
			});
		}

		public IAppState Peek()
		{
			int numStates = states.Count;
			if (numStates > 0)
			{
				return states[numStates - 1];
			}

			return null;
		}

		/// <summary>
		/// Index 0 is the bottom of the stack and Count - 1 the top.
		/// </summary>
		public IAppState this[int index]
		{
			get { return states[index]; }
		}

		public bool IsEmpty
		{
			get { return states.Count == 0; }
		}

		public int Count
		{
			get { return states.Count; }
		}

		/// <summary>
		/// States are compared by reference, not by type.
		/// </summary>
		public bool Contains(IAppState item)
		{
			foreach (var state in states)
			{
				if (state == item)
				{
					return true;
				}
			}

			return false;
		}

		public IAppState[] ToArray()
		{
			var array = new IAppState[states.Count];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = states[i];
			}

			return array;
		}

		public IEnumerator<IAppState> GetEnumerator()
		{
			foreach (var state in states)
			{
				yield return state;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			foreach (var state in states)
			{
				yield return state;
			}
		}

		public virtual string Name
		{
			get { return "StateManager"; }
		}

		/// <summary>
		/// A rejected request has its handle cancelled at once. A request that arrives while others
		/// are queued is merged with or appended to the queue that the running worker is draining;
		/// only an empty queue starts a new worker.
		/// </summary>
		private void AddStackOperation(PdaStackOperation op)
		{
			// Fast check and skip all operations, that just can not execute because of limitations.
			if (!CanAddOperation(op))
			{
				if (op.StateHandle != null)
				{
					op.StateHandle.Cancel();
				}

				return;
			}

			// Optimize stack operations to prevent useless switches.
			if (stackOperations.Count > 0)
			{
				int opIndex = stackOperations.Count - 1;
				PdaStackOperation topOp = this.stackOperations[opIndex];
				if (op.Operation == PdaStackOperationId.Push)
				{
					// Seems like we trying to get back to non yet iniated state. So lets merge this operation with previos one (cause it will be not executed anyway).
					if (topOp.Operation == PdaStackOperationId.Pop && op.ReferenceState == topOp.ReferenceState)
					{
						// Example: Pop(A) is queued, then Push(B) arrives with reference A. The
						// queue now holds a single Set(B) relative to A, which pops A and places B
						// at A's stack index.
						op.Operation = PdaStackOperationId.Set;

						if (topOp.StateHandle != null)
						{
							topOp.StateHandle.Cancel();
						}

						stackOperations[opIndex] = op;
						return;
					}

					this.stackOperations.Add(op);
					return;
				}

				if (op.Operation == PdaStackOperationId.Set)
				{
					// If it's regard to the same state, then just replace previous operation with current one.
					if (op.ReferenceState == topOp.ReferenceState)
					{
						// Example: Push(B) is queued with reference A, then Set(C) relative to A
						// arrives. The queue now holds Push(C), and B's handle is cancelled
						// because B was never created.
						if (topOp.Operation == PdaStackOperationId.Push)
						{
							// This operation now become a push operation, cause it regard to un-initialized state.
							op.Operation = PdaStackOperationId.Push;

							if (topOp.StateHandle != null)
							{
								topOp.StateHandle.Cancel();
							}

							stackOperations[opIndex] = op;
						}
						else if (topOp.Operation == PdaStackOperationId.Set)
						{
							// This operation just re-places previous one.
							if (topOp.StateHandle != null)
							{
								topOp.StateHandle.Cancel();
							}

							stackOperations[opIndex] = op;
						}
						else if (topOp.Operation == PdaStackOperationId.PopAll)
						{
							// "Pop All" before this one stays queued, so the stack is emptied before this
							// operation replaces it.
							foreach (var opItm in this.stackOperations)
							{
								if (opItm.StateHandle != null)
								{
									opItm.StateHandle.Cancel();
								}
							}

							stackOperations.Add(op);
						}
						else
						{
							this.stackOperations.Add(op);
						}
					}
					else
					{
						this.stackOperations.Add(op);
					}
				}
				else if (op.Operation == PdaStackOperationId.Pop)
				{
					// If it's regard to the same state.
					if (op.ReferenceState == topOp.ReferenceState)
					{
						if (topOp.Operation == PdaStackOperationId.Push || topOp.Operation == PdaStackOperationId.Set)
						{
							if (topOp.StateHandle != null)
							{
								topOp.StateHandle.Cancel();
							}

							stackOperations[opIndex] = op;
						}
						else if (topOp.Operation == PdaStackOperationId.Pop)
						{
							this.stackOperations.Add(op);
						}
					}
					else
					{
						this.stackOperations.Add(op);
					}
				}
				else if (op.Operation == PdaStackOperationId.PopAll)
				{
					// Cancel all previous operations.
					foreach (var opItm in this.stackOperations)
					{
						if (opItm.StateHandle != null)
						{
							opItm.StateHandle.Cancel();
						}
					}

					// Just set priority operation to "Pop All".
					this.stackOperations.Clear();
					this.stackOperations.Add(op);
				}
			}
			else
			{
				// If the behaviour is disabled, the request stays queued until OnEnable.
				this.stackOperations.Add(op);

				// Start a worker coroutine if none is running yet.
				if (isActiveAndEnabled && worker == null)
				{
					worker = StartCoroutine(ProcessStackOperations());
				}
			}
		}

		/// <summary>
		/// Yielding until the end of the frame lets every request made in the current frame be
		/// merged before any runs. The loop re-reads the queue after each yield, so requests added
		/// while a state loads or animates run in the same pass.
		/// </summary>
		private IEnumerator ProcessStackOperations()
		{
			yield return new WaitForEndOfFrame();

			if (isActiveAndEnabled && stackOperations.Count > 0)
			{
				// Deactivate current state.
				if (states.Count > 0)
				{
					states[states.Count - 1].Deactivate();
				}

				while (stackOperations.Count > 0)
				{
					// Get operation from the top of queue.
					var op = this.stackOperations[0];
					// Requests run first in, first out: index 0 is the oldest.
					this.stackOperations.RemoveAt(0);

					// Check if we fit the control limitations.
					if (!CanExecuteOperation(op))
					{
						if (op.StateHandle != null)
						{
							op.StateHandle.Cancel();
						}

						continue;
					}

					// Push operation.
					if (op.Operation == PdaStackOperationId.Push)
					{
						// Stack indices start at 1 for the bottom state. A null result means
						// creation failed, was logged and had its handle cancelled, so the request
						// is skipped.
						var newState = PushState(op.Operation, op.StateType, states.Count + 1, op.Args, op.StateHandle);
						if (newState == null)
						{
							continue;
						}

						var loadRoutine = newState.LoadContentInternal();
						if (loadRoutine != null)
						{
							yield return newState.StartCoroutine(loadRoutine);
						}

						var animRoutine = newState.PlayPushAnimationInternal(op.Operation);
						if (animRoutine != null)
						{
							yield return newState.StartCoroutine(animRoutine);
						}

						var pushSubstateRoutine = newState.PushSubstates(op.Operation);
						if (pushSubstateRoutine != null)
						{
							yield return newState.StartCoroutine(pushSubstateRoutine);
						}
					}
					// Set Operation.
					else if (op.Operation == PdaStackOperationId.Set)
					{
						// Locate reference state.
						var prevState = op.ReferenceState;

						// Get rid of all states after reference one.
						this.PopStates(prevState);

						// Example: with the stack [A(1), B(2), C(3)], Set(D) relative to B pops C
						// and plays B's pop coroutines. D is then created with index 2 and loads,
						// and B is removed, leaving [A, D].
						int stackIndex = states.Count + 1;

						// Pop all substates and play animation with reference state.
						if (prevState != null)
						{
							var popSubstateRoutine = prevState.PopSubstates(op.Operation);
							if (popSubstateRoutine != null)
							{
								yield return prevState.StartCoroutine(popSubstateRoutine);
							}

							var animRoutine = prevState.PlayPopAnimationInternal(op.Operation);
							if (animRoutine != null)
							{
								yield return prevState.StartCoroutine(animRoutine);
							}

							stackIndex = prevState.StackIndex;
						}

						// Create new state.
						var state = PushState(op.Operation, op.StateType, stackIndex, op.Args, op.StateHandle);
						if (state == null)
						{
							continue;
						}

						var loadRoutine = state.LoadContentInternal();
						if (loadRoutine != null)
						{
							yield return state.StartCoroutine(loadRoutine);
						}

						if (prevState != null)
						{
							this.PopState(prevState, op.Operation);
						}

						var playRoutine = state.PlayPushAnimationInternal(op.Operation);
						if (playRoutine != null)
						{
							yield return state.StartCoroutine(playRoutine);
						}

						var pushSubstateRoutine = state.PushSubstates(op.Operation);
						if (pushSubstateRoutine != null)
						{
							yield return state.StartCoroutine(pushSubstateRoutine);
						}
					}
					// Pop an state from stack.
					else if (op.Operation == PdaStackOperationId.Pop)
					{
						// Locate reference state.
						var state = op.ReferenceState;

						// Get rid of all states after reference one.
						this.PopStates(state);

						// Pop substates.
						if (state != null)
						{
							// Pop all substates and play animation with reference state.
							var popSubstateRoutine = state.PopSubstates(op.Operation);
							if (popSubstateRoutine != null)
							{
								yield return state.StartCoroutine(popSubstateRoutine);
							}

							var animRoutine = state.PlayPopAnimationInternal(op.Operation);
							if (animRoutine != null)
							{
								yield return state.StartCoroutine(animRoutine);
							}

							this.PopState(state, op.Operation);
						}
					}
					// Pop all out of there.
					else if (op.Operation == PdaStackOperationId.PopAll)
					{
						// Nothing animates here: a non-null reference keeps that state, and null
						// clears the stack.
						if (states.Count > 0)
						{
							PopStates(op.ReferenceState);
						}
					}
				}

				// Deinitialize current op.
				worker = null;
				stackOperations.Clear();

				// Update states visibility.
				OnSwitchEnd();

				// And at the end lets activate top state.
				if (states.Count > 0)
				{
					states[states.Count - 1].Activate();
				}
			}
		}

		/// <summary>
		/// Creates the state through the subclass, adds it on top of the list, attaches the handle,
		/// calls Push with the args and raises StatePushed.
		/// </summary>
		private UnityAppState PushState(PdaStackOperationId opType, Type stateType, int stackIndex, StateArgs args, IAsyncOperationController handle)
		{
			UnityAppState newState = null;
			try
			{
				newState = CreateState(stateType, stackIndex);
				console.Log(this, "{0}State '{1}', {2}", opType, newState.Name, args);

				states.Add(newState);
				newState.Handle = handle;

				// Fire PushEvent.
				newState.Push(args);
				_statePushed?.Invoke(this, new StateManagerEventArgs(newState, opType));

				return newState;
			}
			catch (Exception ex)
			{
				console.LogException(this, ex);
				// The request is dropped: a half-made state leaves the list and the caller gets
				// null, so the worker goes on with the next request.
				if (newState != null)
				{
					states.Remove(newState);
					Destroy(newState.gameObject);
				}

				if (handle != null)
				{
					handle.Cancel();
				}

				return null;
			}
		}

		/// <summary>
		/// Calls Pop, completes the handle as successful, removes the state, raises StatePopped and
		/// destroys its game object. Only Pop requests are logged here; clearing the stack logs
		/// once in PopStates.
		/// </summary>
		private void PopState(UnityAppState state, PdaStackOperationId opType)
		{
			if (opType == PdaStackOperationId.Pop)
			{
				console.Log(this, "PopState '{0}'", state.Name);
			}

			try
			{
				// Fire PopEvent and destroy GO.
				state.Pop();
				if (state.Handle != null)
				{
					state.Handle.Success();
				}

				states.Remove(state);
				_statePopped?.Invoke(this, new StateManagerEventArgs(state, opType));
				// Exceptions are logged and swallowed, so one failing state cannot stop a pop
				// loop. If Pop throws, the state still leaves the list and is destroyed.
				Destroy(state.gameObject);
			}
			catch (Exception ex)
			{
				console.LogException(this, ex);
				states.Remove(state);
				Destroy(state.gameObject);
			}
		}

		/// <summary>
		/// Pops instantly from the top down, without coroutines, until referenceState is on top. A
		/// reference that is not in the list empties the stack.
		/// </summary>
		private void PopStates(UnityAppState referenceState)
		{
			if (referenceState == null)
			{
				console.Log(this, "PopAll");

				// Just drop all states in manually manner.
				while (states.Count > 0)
				{
					PopState(states[states.Count - 1], PdaStackOperationId.PopAll);
				}

				return;
			}

			while (states.Count > 0 && referenceState != states[states.Count - 1])
			{
				PopState(states[states.Count - 1], PdaStackOperationId.Pop);
			}
		}

		/// <summary>
		/// Walks from the top down and enables states until it reaches the first Normal
		/// presentation-mode state; that state stays enabled and everything below it is disabled.
		/// Example: for [A Normal, B Normal, C other], bottom first, C and B are enabled and A is
		/// disabled.
		/// </summary>
		private void OnSwitchEnd()
		{
			if (states.Count > 0)
			{
				bool isActive = true;
				for (int i = states.Count - 1; i >= 0; i--)
				{
					var state = states[i];

					// Enable/Disable game object.
					state.SetEnabled(isActive);

					// Check if this state want to block lower ones.
					if (state.PresentationMode == StatePresentationModeId.Normal)
					{
						isActive = false;
					}
				}
			}
		}

		/// <summary>
		/// Refuses a Push or Set whose type is already on the stack unless the first state of that
		/// type allows multiple instances. Any queued PopAll skips the check.
		/// </summary>
		private bool CanAddOperation(PdaStackOperation op)
		{
			// We have restriction for only one type of states per time.
			if (op.Operation == PdaStackOperationId.Push || op.Operation == PdaStackOperationId.Set)
			{
				foreach (var opItm in this.stackOperations)
				{
					if (opItm.Operation == PdaStackOperationId.PopAll)
					{
						return true;
					}
				}

				foreach (var state in this.states)
				{
					if (state.GetType() == op.StateType)
					{
						return (state.GetFlags() & UnityAppStateFlags.EnableMultipleInstances) != 0;
					}
				}
			}

			// Otherwise we have no restrictions.
			return true;
		}

		/// <summary>
		/// Applies the same type rule against the stack as it stands when the request runs, without
		/// the PopAll exception.
		/// </summary>
		private bool CanExecuteOperation(PdaStackOperation op)
		{
			// We have restriction for only one type of states per time.
			if (op.Operation == PdaStackOperationId.Push || op.Operation == PdaStackOperationId.Set)
			{
				foreach (var state in this.states)
				{
					if (state.GetType() == op.StateType)
					{
						return (state.GetFlags() & UnityAppStateFlags.EnableMultipleInstances) != 0;
					}
				}
			}

			// Otherwise we have no restrictions.
			return true;
		}

		/// <summary>
		/// Index 0 is the bottom state and the last entry is the top.
		/// </summary>
		private List<UnityAppState> states = new List<UnityAppState>(4);
		/// <summary>
		/// Queue drained first in, first out, from index 0.
		/// </summary>
		private List<PdaStackOperation> stackOperations = new List<PdaStackOperation>(4);
		private IConsole console;
		private EventHandler<StateManagerEventArgs> _statePushed;
		private EventHandler<StateManagerEventArgs> _statePopped;
		/// <summary>
		/// Set while a coroutine started by AddStackOperation is running.
		/// </summary>
		private Coroutine worker;
	}

	/// <summary>
	/// Each call looks up the nearest IUnityAppStateManager on the state or its parents at call
	/// time and sends the request relative to that state. If no manager is found, pushes return
	/// null and the other calls do nothing.
	/// </summary>
	internal class UnityAppStateManagerProxy : IAppStateSwitcher
	{
		private readonly UnityAppState parentState;

		public UnityAppStateManagerProxy(UnityAppState state)
		{
			parentState = state;
		}

		public IAppStateHandle PushState<T>(StateArgs args) where T : class, IAppState
		{
			var manager = parentState.GetComponentInParent<IUnityAppStateManager>();
			return manager?.PushState(typeof(T), parentState, args);
		}

		public IAppStateHandle PushState(Type stateType, StateArgs args)
		{
			var manager = parentState.GetComponentInParent<IUnityAppStateManager>();
			return manager?.PushState(stateType, parentState, args);
		}

		public void SetState<T>(StateArgs args) where T : class, IAppState
		{
			var manager = parentState.GetComponentInParent<IUnityAppStateManager>();
			if (manager != null)
			{
				manager.SetState(typeof(T), parentState, args);
			}
		}

		public void SetState(Type stateType, StateArgs args)
		{
			var manager = parentState.GetComponentInParent<IUnityAppStateManager>();
			if (manager != null)
			{
				manager.SetState(stateType, parentState, args);
			}
		}

		public void PopState()
		{
			var manager = parentState.GetComponentInParent<IUnityAppStateManager>();
			if (manager != null)
			{
				manager.PopState(parentState);
			}
		}
	}

	/// <summary>
	/// Name reads the view controller passed to Initialize, and each created substate is linked to
	/// that same controller.
	/// </summary>
	internal class UnityAppSubstateManager : UnityAppStateManager
	{
		public override string Name
		{
			get { return _parentState.Name + ".SubstateManager"; }
		}

		internal void Initialize(UnityAppViewController parentState)
		{
			_parentState = parentState;
		}

		protected internal override UnityAppState CreateState(Type stateType, int stackIndex)
		{
			if (!stateType.IsSubclassOf(typeof(UnityAppSubstate)))
			{
				throw new ArgumentException(string.Format("Invalid argument type '{0}', {1} subclass expected", stateType.Name, typeof(UnityAppSubstate).Name), "stateType");
			}

			if (stackIndex < 0)
			{
				throw new ArgumentException("Stack index should have non-negative value", "stackIndex");
			}

			var gameObj = UnityExtensions.CreateChild(gameObject, string.Empty, Type.EmptyTypes);

			var state = gameObj.AddComponent(stateType) as UnityAppSubstate;
			state.Initialize(stackIndex, _parentState);
			return state;
		}

		private UnityAppViewController _parentState;
	}

	internal sealed class UnityAppViewControllerManager : UnityAppStateManager, IServiceManager
	{
		protected internal override UnityAppState CreateState(Type stateType, int stackIndex)
		{
			if (!stateType.IsSubclassOf(typeof(UnityAppViewController)))
			{
				throw new ArgumentException(string.Format("Invalid argument type '{0}', {1} subclass expected", stateType.Name, typeof(UnityAppViewController).Name), "stateType");
			}

			if (stackIndex < 0)
			{
				throw new ArgumentException("Stack index should have non-negative value", "stackIndex");
			}

			var gameObj = UnityExtensions.CreateChild(this.gameObject, string.Empty, Type.EmptyTypes);

			var state = gameObj.AddComponent(stateType) as UnityAppViewController;
			state.Initialize(stackIndex);
			// Peek still returns the previous top here, because the new state is added to the list
			// only after CreateState returns.
			this.SetStatePosition(this.Peek() as UnityAppViewController, state);
			return state;
		}

		/// <summary>
		/// Places a new view controller to the right of the previous top, half of each level's
		/// width apart. Example: the previous top is at x = 0 with a size x of 10 and the new size
		/// x is 6, giving 0 + (10 + 6) * 0.5 = 8. A previous top at the origin with zero size keeps
		/// the new one at the origin.
		/// </summary>
		private void SetStatePosition(UnityAppViewController prevState, UnityAppViewController state)
		{
			if ((state.GetFlags() & UnityAppStateFlags.ForceZeroPosition) != 0)
			{
				state.transform.localPosition = Vector3.zero;
				return;
			}

			if (prevState != null)
			{
				var nextPos = prevState.transform.localPosition;
				var prevSize = prevState.GetLevelSize();
				var curSize = state.GetLevelSize();
				if (nextPos != Vector3.zero || prevSize != Vector3.zero)
				{
					nextPos.x += (prevSize.x + curSize.x) * 0.5f;
				}

				state.transform.localPosition = nextPos;
			}
			else
			{
				// Move away.
				state.transform.localPosition = new Vector3(100.0f, 0.0f, 100.0f);
			}
		}
	}
}
