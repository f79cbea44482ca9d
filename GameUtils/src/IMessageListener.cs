/*
 * Internal receiver of EngineMessage instances, taking one message per PushMessage call.
 */
namespace GameUtils
{
    interface IMessageListener
    {
        void PushMessage(EngineMessage message);
    }
}
