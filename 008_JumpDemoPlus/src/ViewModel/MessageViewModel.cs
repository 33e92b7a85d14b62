/*
 * Overlay that shows one message: it starts monitoring the given MessageContext when built and
 * unlinks that context when the overlay is unlinked, so the message's life follows the overlay's.
 */
using JumpDemoPlus.Service;

namespace JumpDemoPlus.ViewModel
{
public class MessageViewModel : OverlayViewModel, IMessageViewModel
{

  #region Properties

  public override OverlayViewTypeEnum ViewType { get { return OverlayViewTypeEnum.Message; } }
  public MessageContext Message { get; }
  public string MessageId { get; }

  #endregion
  //============================================================================
  #region Construction

  public MessageViewModel(MessageContext message, string messageId)
  {
    Message = message;
    MessageId = messageId;
    // This is paired with Message.Unlink in Unlink below.
    message.Monitor();
  }

  #endregion
  //============================================================================
  #region Unlink

  protected override void Unlink()
  {
    Message.Unlink();
  }

  #endregion
  //============================================================================
}
}
