/*
 * Base for managers that GM keys by concrete type: enabling registers one, the first Start of any
 * manager prepares every registered one, destroying releases then deregisters, and messages go to
 * m_messageHandler.
 */
using UnityEngine;

public abstract class BaseManager : MonoBehaviour
{
   protected SimpleMessageHandler m_messageHandler = new SimpleMessageHandler();

    private void OnEnable()
    {
        GM.Register(this);
    }

    public void OnDestroy()
    {
        Release();
        GM.Deregister(this);
    }

    private void Start()
    {
        GM.Start();
    }

    public virtual void Prepare() { }
    public virtual void Release() { }

    public virtual bool CanHandle(IMessage message)
    {
        return m_messageHandler.CanHandleMessage(message);
    }

    public virtual void Handle(IMessage message)
    {
        m_messageHandler.Handle(message);
    }
}
