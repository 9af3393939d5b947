/*
 * Consumer interfaces for server box API callbacks: one for panel LED state updates and one for
 * new events. A third, the all-events interface, extends the new-events one with configuration,
 * error, revision, connection and text callbacks.
 */
using IrasBasic.Api;
using System;

namespace IrasBasic
{
	public delegate void EventUpdateHandler(Object sender, EventUpdateEventArgs e);
		
	public interface IIrasApiFbfUpdateConsumer { 
		void FbfUpdate (FbfLedStateChangeEventArgs e);
	}

	public interface IIrasApiNewEventsReceivedConsumer {
		void NewEventsReceived(EventUpdateEventArgs e);
	}

	public interface IIrasApiAllEventsConsumer : IIrasApiNewEventsReceivedConsumer {
		void ConfigurationChanged();
		void ErrorOccured(ServerBoxErrorArgs error);
		void RevisionStateChanged();
		void RevisionDateChanged();
		void RevisionOverviewChanged();
		void ConnectionStateChanged();
		void TextUpdateReceived();
	}	
}
