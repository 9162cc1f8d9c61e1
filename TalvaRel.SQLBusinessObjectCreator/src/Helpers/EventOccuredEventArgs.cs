using System;

namespace TalvaRel.SQLBusinessObjectCreator.Helpers {
  public class EventOccuredEventArgs : EventArgs {

    #region Properties

    /// <summary>
    /// Setters are private, so message and severity are fixed at construction.
    /// </summary>
    public string Message { get; private set; }

    public EventType EventType { get; private set; }

    #endregion Properties

    #region Constructors

    public EventOccuredEventArgs(string message, EventType eventType) {
      this.Message = message;
      this.EventType = eventType;
    }

    #endregion Constructors

  }

  /// <summary>
  /// Handler signature for raising EventOccuredEventArgs to subscribers.
  /// </summary>
  public delegate void EventOccuredEventHandler(object sender, EventOccuredEventArgs e);

  /// <summary>
  /// Severity of a reported message; Info is the default value. None marks output that
  /// matched none of the warning or error samples.
  /// </summary>
  public enum EventType {
    Info,
    Notice,
    Success,
    Warning,
    Error,
    None
  }

}
