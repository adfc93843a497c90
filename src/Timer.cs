/*
 * Countdown timer value type, advanced by passing elapsed time to Update. A currentTime of -1
 * means stopped or finished; Start loads the full time. As a struct, it must be kept in a field
 * and mutated there.
 */
using UnityEngine;

public struct Timer
{
    private float _currentTime;
    private float _time;

    public Timer(float time_, bool autoStart = false)
    {
        _time = time_;
        if (autoStart) { _currentTime = _time; }
        else
        {
            _currentTime = -1;
        }
    }

    public float currentTime
    {
        get { return _currentTime; } set { _currentTime = value; }
    }

    public float time
    {
        get { return _time; } set { _time = value; }
    }

    public float percent 
    { 
        get 
        {
            if (currentTime == -1) { return 1; }

            return 1 - (currentTime / time);
        }
    }

    public float percentLeft
    {
        get
        {
            if (currentTime == -1) { return 0; }

            return (currentTime / time);
        }
    }

    public bool complete 
    { 
        get { return currentTime == -1; } 
    }

    public bool running 
    { 
        get { return currentTime != -1; } 
    }

    public void Start()
    {
        currentTime = time;
    }

    public void Stop()
    {
        currentTime = -1;
    }

    /// <summary>
    /// Returns 1 while counting down, -1 once on the first call after the time drops to zero or
    /// below (then resetting to -1), and 0 while stopped; e.g. time 0.1 with dt 0.06 gives 1, 1,
    /// then -1.
    /// </summary>
    public int Update(float dt)
    {
        if (currentTime > 0)
        {
            currentTime -= dt;

            return 1;
        }
        else if (currentTime != -1)
        {
            currentTime = -1;

            return -1;
        }

        return 0;
    }
}
