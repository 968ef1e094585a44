/*
 * Data holder pairing a message with an optional action, button label and reward text.
 */
using System;

public class MissionMessage
{
    public string message = string.Empty;
    public Action action;
    internal string button = string.Empty;
    internal string reward = string.Empty;
}
