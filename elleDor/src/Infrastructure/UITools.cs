/*
 * Delegate and stage values for touch action events.
 */
namespace Infrastructure
{
	public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
	public enum TouchActionType { Entered, Pressed, Moved, Released, Exited, Cancelled }
}
