using System;
using System.Linq;

namespace NoRA.Helper
{
     /// <summary>
     /// StateMachine for state and event driven systems.
     /// Used in READER for managig the control over the ui
     /// </summary>
     /// <typeparam name="TStates"> Enum, state definition</typeparam>
     /// <typeparam name="TEvents"> Enum, events definition</typeparam>
     public class StateMachine<TStates, TEvents>
          where TStates : struct, IComparable, IConvertible
          where TEvents : struct, IComparable, IConvertible
    {
         //implementation is based on a 2dim array. Every entry is associated with
         //a target state and an action function pointer. A transition from a state to
         //a new state is caused by an event. If not further programmed, nothing happens.
         //We call states, "currentState" and "nextState". Same is not allowed.

        //number of elements in TStates definition
        readonly int _statesDim;

         //number of elements in TEvents definition
        readonly int _eventsDim;

         //number of columns in the statemachine table
        readonly int _initColumn;

         //states-array. Contain all current and next states for all possible events.
         //It is a dim_0 = statesDim * eventsDim dimension array.
         //   | state0 | state0 | state0 | ... |
         //olde|   E    |   E    |   E    | ... |
         //   | vent0  | vent1  | vent2  | ... |
         //   | sta+evn| sta+evn| sta+evn| ... | dim_0.length = TStates.size * (TEvents.size +1)
        TStates[] _states;

         //function pointer array analog to the states array above.
        System.Action<object>[] _actions;

         //function pointer to currently used target function according to event and state
        System.Action<object> _currentAction;

         //current state
         TStates _currentState;

         //stores the event to derive the current state from the previous state
         //special init event after instantiation and reset is implemented
        int _event;

         //event data parameter that gets transmitted to the target function
        object _eventData;

        //actions of the events not yet processed, with their data, oldest first
        System.Collections.Generic.Queue<Tuple<Action<object>, object>> _pending = new System.Collections.Generic.Queue<Tuple<Action<object>, object>>();

        //state machine may be called from different threads.
        //but we prefere to handle them scerializable.
        bool _busy;

        //This variable is set to true, if there are new events during
        //the event processing. If so, they are processed sceraializable
        //in the loop.
        bool _loopNeeded;

         //protects the entire thing from thread situations.
         object _threadLock;

         /// <summary>
         /// This event may be subscribed. If present, the event and the final state
         /// gets streamed out. 
         /// </summary>
         public event Action<TEvents, TStates> DiagEvent;

         //virtual method for event streamers
         //call to stream event and state out via event diagEvent
         protected virtual void OnDiagEvent(TEvents ev, TStates state)
         {
            //copy into local variable because of multithreaded operation and to prevent nullpointer exception
            Action<TEvents, TStates> localFire = this.DiagEvent;

            //send with the event the target state.
            if (localFire != null)
            {
                 // Subscribers run on the caller's thread while _threadLock is held. A subscriber
                 // that waits on another thread which is itself calling Event would deadlock.
                 localFire(ev, state);
            } //end of if
         }

         /// <summary>
         /// This event may be subscribed. If present, each new state after a state transition
         /// gets streamed out. So you see all state transitions. including initAction calls.
         /// </summary>
         public event Action<TStates, TStates> DiagState;

         protected virtual void OnDiagState(TStates currentState, TStates nextState)
         {
            //copy into local variable because of multithreaded operation and to prevent nullpointer exception
            Action<TStates, TStates> localFire = this.DiagState;

            //send with the new state via event diagState
            if (localFire != null)
            {
                 // This fires once for each hop in an init chain, before that hop's init action
                 // runs. A chain A to B to C therefore reports (A,B) and then (B,C), and never
                 // (A,C).
                 localFire(currentState, nextState);
            } //end of if
         }

         //checks the type parameters once per closed generic type
         static StateMachine()
         {
               // Boxing a default-constructed struct is the only way to test for Enum here,
               // because the constraints cannot express it. An exception thrown in a static
               // constructor surfaces as TypeInitializationException at first use of the closed
               // type.
               if (!(new TStates() is Enum))
			{
				//only Enums are allowed as state definition
				throw new ArgumentException("TStates has to be an Enum");
			} //end of if
			if (!(new TEvents() is Enum))
			{
				//only Enums are allowed as event definition
				throw new ArgumentException("TEvents has to be an Enum");
			} //end of if
         }
 
         /// <summary>
         /// Constructor of new StateMachines.
         /// </summary>
         /// <param name="initialState"> Set the state where the StateMachine should start.</param>
         public StateMachine(TStates initialState)
        {
            // The enum values are assumed to run from 0 to N-1 with no gaps. For example, an enum
            // with values 0, 1 and 5 gives _statesDim = 3, and getIndex for value 5 then lands
            // outside its row or outside the array.
            _statesDim = Enum.GetValues(typeof(TStates)).Length;
            _eventsDim = Enum.GetValues(typeof(TEvents)).Length;

            //the table has a column for each event, and one more for the init event. 
            //it has a row for each state
            _states = new TStates[(_statesDim * (_eventsDim + 1))];
            _actions = new Action<object>[(_statesDim * (_eventsDim + 1))];

			//for sort and readability, we store the number of events in a new variable.
			_initColumn = _eventsDim;

            //lock object for the event calls
            _threadLock = new Object();

                      //initialize private attributes:
                      _event = -1;
		      // The initial state's init entry is not run at construction. It is only reached by
		      // entering that state from another one.
		      _currentState = initialState;
		      _busy = false;

		      //initialize the states - and function-arrays.
		      buildTable();

        } // end of constructor

        //for better readability calculate the index of the data structures here:
        private int getIndex(int state, int event_)
        {
            // The row width is _eventsDim + 1 so the init column sits at the end of each row. With
            // 3 states and 4 events, state 2 and event 1 give 2*5+1 = 11, and the init slot of
            // state 2 is 2*5+4 = 14.
            return (state * (_eventsDim + 1)) + event_;
        } 
		//for better readability calculate the index of the data structures here:
        private int getIndex(TStates state, int event_)
        {
            // IConvertible.ToInt32 ignores the format provider for enums, so passing null here is
            // fine.
            return getIndex(state.ToInt32(null), event_);
        } 

        //for better readability calculate the index of the data structures here:
        private int getIndex(TStates state, TEvents ev)
        {
            return getIndex(state.ToInt32(null), ev.ToInt32(null));
        } 

        //initialize the states - and function-arrays. Init them with the following 
        //default behaviour.
        //    nextState                = currentState
        //    action function pointer  = null
        private void buildTable()
        {
             //The init part
             foreach (TStates state in Enum.GetValues(typeof(TStates)).Cast<TStates>())
             {
                  //example for transition from state "A" to state "B"
                  //current state is "A", next state is "A
                  //            | currentState | nextState
                  //state 0     | A            | A
                  //state 1     | B            | B

                  _states[getIndex(state, _initColumn)] = state; //init state is always the current state
                  // This loop and the event loop below overlap nothing. Together they fill every
                  // slot of the table.
                  _actions[getIndex(state, _initColumn)] = null; //init state function is always null at start
             }


             //The event part
             foreach (TStates state in Enum.GetValues(typeof(TStates)).Cast<TStates>())
             {
                  for (int ev=0; ev < _eventsDim; ev++)
                  {
                       // A self-transition is the default, so an event that has no rule changes
                       // neither the state nor the action.
                       _states[getIndex(state, ev)] = state; //init state for all events is the current state
                       _actions[getIndex(state, ev)] = null; //init function pointer for all events is null
                  } //end ef for
             } //end of foreach
        } //end of function buildTable

        /// <summary>
        /// Special call to build the instance of a fault event in every state.
        /// </summary>
        /// <param name="errorAction"> function pointer to a function, that signals a fault
        /// before the transition to the next state.</param>
        /// <remarks>
        /// The behaviour before is:
        /// 1) newState = oldstate, Transition to itself
        /// 2) function pointer errorAction
        /// In all cases
        /// </remarks>
        public void InitAsEventFaultSensible(Action<Object> errorAction)
        {
             //The following fault behaviour is build for all states:
             foreach (TStates state in Enum.GetValues(typeof(TStates)).Cast<TStates>())
             {
                  // Calling this after Build or OnInit wipes those rules, including init chains,
                  // so it must come first.
                  _states[getIndex(state, _initColumn)] = state; //init state is always the current state
                  _actions[getIndex(state, _initColumn)] = null; //init state function is always null at start

                  //event behaviour always is:
                  //     nextState              = currentState (Transition to itself.)
                  //     actionFunctionPointer  = errorAction
                  
                  for (int ev=0; ev < _eventsDim; ev++)
                  {
                       _states[getIndex(state, ev)] = state;  //event has no influence on the current state
                       // The error action replaces every event slot. Because it runs after the
                       // state lookup, it sees the unchanged current state.
                       _actions[getIndex(state, ev)] = errorAction;  //invalid events trigger a function that signals an fault

                  } //end of for counting events
             } //end of foreach
        } //end of function InitAsEventFaultSensible

        /// <summary>
        /// General build call to define each state, event transition.<br/>
        /// <b>state: </b>For which state do we build a rule for an event.<br/>
        /// <b>ev: </b>Transition caused by which event.<br/>
        /// <b>nextState:</b> Transition to the next state.<br/>
        /// <b>action:</b> If not null, execute this function.<br/>
        /// </summary>
        /// <param name="state"></param>
        /// <param name="ev"></param>
        /// <param name="nextState"></param>
        /// <param name="action"></param>
        public void Build(TStates state, TEvents ev, TStates nextState, System.Action<Object> action)
        {
             // A nextState equal to state means the init chain of the target state is not entered.
             // Only the action runs, and it runs later, from the loop in Event.
             _states[getIndex(state, ev)] = nextState;
             _actions[getIndex(state, ev)] = action;
        }

        /// <summary>
        /// Define the behaviour for the special init event, that is called at start up
        /// or when it is resetted. This minimizes typos in the key definition.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="nextState"></param>
        /// <param name="action"></param>
        public void OnInit(TStates state, TStates nextState, System.Action<Object> action)
        {
             // Setting nextState equal to state ends the chain at this state. Any other value
             // continues the chain, and a cycle such as A to B to A loops forever inside
             // finalState.
             _states[getIndex(state, _initColumn)] = nextState; 
             _actions[getIndex(state, _initColumn)] = action;
        }
     
        /// <summary>
        /// Signal an event to the state machine. It starts a state transition if applicable.
        /// </summary>
        /// <param name="ev"> Event as defined in the TEvents enum.</param>
        public void Event(TEvents ev)
        {
           // A null data value reaches the action unchanged.
           this.Event(ev, null);
        }

        /// <summary>
        /// Signal an event to the state machine plus a data object. It starts a state transition if applicable.
        /// </summary>
        /// <param name="ev"> Event as defined in the TEvents enum.</param>
        /// <param name="data">Data object</param>
        public void Event(TEvents ev, object data)
        {
             //make the whole proccess thread save
             lock (_threadLock)
             {
                 // event_ queues the action and its data. An Event call made from inside an
                 // action re-enters here on the same thread, because the lock is reentrant, and
                 // queues its action behind the pending ones.
                 event_(ev, data);            //call event

                 //In a separate if, to hide full release of BUSY in 
                 //the following while loop. Prevent a situation in the next
                 //if when the loop ends:
                 //    loop (BUSY==false) => leave loop
                 //    [thread interrupt]
                 //    Unable to handle new events, because BUSY == true
                 if (!_busy)            //if we are no more in an event call (_busy == 0)
                 {
                     // _busy makes later nested calls only queue their actions. Only the outermost
                     // caller drains the loop, so actions never nest.
                     _busy = true;  //we hide further events demands by setting BUSY, because we want a
                                  //serializable, ordered execution.

                      //As in a mainloop, wait for new events.
                      try
                      {
                          while (_loopNeeded)   
                          {
                              //remember new attributes: the oldest pending action and its data
                              var pending = _pending.Dequeue();
                              _currentAction = pending.Item1;
                              object newData = pending.Item2;
    		                  // Clearing the data means a later action never receives the payload of a
    		                  // previous event.
    		                  _eventData = null;            //new wisible event data
                              // Set before the invoke, so that an event raised inside the action
                              // queues its action and the loop runs once more.
                              _loopNeeded = _pending.Count > 0;

                              //call the function but check first for NULL.
                              //maybe someone generates an event in an init action
                              _currentAction?.Invoke(newData);

                          } //end of while
                      }
                      finally
                      {
                          // Also when an action throws, so later events still run their actions.
                          _busy = false;		// free, ready for inputs
                      }
                 } //end of if
            } //end of locking scope
        } // end of function Event


      /// <summary>
      /// Proccess the State-Machine:
      /// Select the rule according to the state and the event and make a transition to the next state
      /// </summary>
      /// <param name="ev"> New event</param>
      /// <param name="data"> Event data</param>
      private void event_(TEvents ev, object data)
      {
           //should not happen, occures only in fault cases:
           if (_event == _initColumn)
           {
                  // Once finalState has run, _event stays at the init column value for the rest of
                  // the machine's life, because it is only reset to -1 in the constructor. So
                  // after the first state change, every later event returns here without any
                  // effect and without any diagnostic.
                  return;
           } //end of if


           //inform diagnosis about current state
           OnDiagEvent(ev, _currentState);


           //get the new current state by index calculation of the state machine
           //for state x and event y, the states-array contains the next state
           TStates ns = _states[getIndex(_currentState, ev)];

           //get the action for state x and state y
           _currentAction = _actions[getIndex(_currentState, ev)];

           //get the next state as a new current state
           //there is an extra function for "finite" state engines
           _currentState = finalState(ns);
 

           //the action waits with its data in the queue until the serialized loop calls it.
           _eventData = data;
           _pending.Enqueue(Tuple.Create(_currentAction, data));

           //for a new time check if there is an event through the state machine:
           _event = ev.ToInt32(null);

           //there is a hidden state after, we need a loop:
           _loopNeeded = true;

      } //end of function event_

      /// <summary>
      /// Execute all state transition until we reach the FINAL state
      /// </summary>
      /// <param name="ns">Next State</param>
      /// <returns></returns>
      private TStates finalState(TStates ns)
      {
   		 //While we have new right next state we have no final state. We stay inside
		 //the while loop. If no new next state we have found a successor state.
		 while (ns.CompareTo(_currentState) != 0)
	     {
			//tell everyone, that we enter a new state.
			OnDiagState(_currentState, ns);

			//a new current state
			_currentState = ns;

			// additionally save "init" event
			_event = _initColumn;

             //look for a function pointer
             Action<object> localFire = _actions[getIndex(_currentState, _initColumn)];


			//if there is a function pointer, execute it
			if (localFire != null)
			{
                   //call function for this new state
                   localFire(null);
			} //end of if

			//get next newState for current state and event
			ns = _states[getIndex(_currentState, _initColumn)];

		} //end of while
 
        // The returned value equals _currentState, which finalState has already assigned. The
        // caller's assignment is therefore redundant but harmless.
        return ns;
    } //end of function finalState
  } //end of class StateMachine

} //end of namespace NoRA
