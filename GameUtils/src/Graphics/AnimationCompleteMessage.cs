/*
 * Empty engine message that EngineIntro posts once its intro animation finishes.
 */
namespace GameUtils.Graphics
{
    using GameUtils;

    public sealed class AnimationCompleteMessage : EngineMessage
    {
        public AnimationCompleteMessage()
        {
            
        }
    }
}
