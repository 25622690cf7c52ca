using System;

/// <summary>
/// An inputer that reports moving and firing; null clears a callback.
/// </summary>
public interface InputCallbackSeter
{
    void setOnMoveing(Action a);
    void setOnFireing(Action a);
}
