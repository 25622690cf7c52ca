using System;

/// <summary>
/// Called on a kill with the kill count, the deceased's name and the sound and effect to play.
/// </summary>
public delegate void OnKillHandler(int num, string deceased, Action playSound, Action killEffect);
