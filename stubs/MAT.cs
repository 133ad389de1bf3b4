// Plain stand-in for the Mobile App Tracking (MAT / Tune) plugin: starting it only records that it was started.
public class MATWrapper
{
    private static MATWrapper _instance;

    public bool IsStarted { get; private set; }

    public static MATWrapper GetInstance()
    {
        if (_instance == null)
        {
            _instance = new MATWrapper();
        }
        return _instance;
    }

    public void StartMAT()
    {
        IsStarted = true;
    }
}
