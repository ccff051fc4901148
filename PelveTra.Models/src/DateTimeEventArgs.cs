using System;

namespace PelveTra.Models;

/// <summary>
/// Handles the information pertains to event arguments
/// </summary>
public class DateTimeEventArgs : EventArgs
{
    public string Identifier { get; set; }

    /// <summary>
    /// The identifier tells the handler which date control raised the event.
    /// </summary>
    public DateTimeEventArgs(string identifier, DateTime date)
    {
        this.Identifier = identifier;
        this.DateTime = date;
    }

    public DateTime DateTime { get; set; }
}
