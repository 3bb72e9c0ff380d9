using System.Collections.Generic;

public static class GM
{
    static bool s_prepared = false;
    static Dictionary<System.Type, BaseManager> s_managers = new Dictionary<System.Type, BaseManager>();

    public static void Register(BaseManager manager)
    {
        // Only one manager per concrete type; registering a second of the same type throws.
        // OnEnable registers again after a disable, which keeps the same manager.
        if (s_managers.TryGetValue(manager.GetType(), out BaseManager registered) && registered == manager)
        {
            return;
        }
        s_managers.Add(manager.GetType(), manager);
    }

    public static void Deregister(BaseManager manager)
    {
        s_managers.Remove(manager.GetType());
    }

    public static void Start()
    {
        if (s_prepared)
        {
            return;
        }

        // Only managers registered by the first Start get Prepare; the flag is never reset.
        foreach (BaseManager manager in s_managers.Values)
        {
            manager.Prepare();
        }

        s_prepared = true;
    }

    public static void Post(IMessage message)
    {
        // Handlers must not create or destroy managers here, since changing s_managers during
        // enumeration throws.
        foreach (BaseManager manager in s_managers.Values)
        {
            if (manager.CanHandle(message))
            {
                manager.Handle(message);
            }
        }
    }

    public static T Get<T>() where T : BaseManager
    {
        // Throws KeyNotFoundException if no manager of exactly type T is registered.
        return (T)s_managers[typeof(T)];
    }
}
