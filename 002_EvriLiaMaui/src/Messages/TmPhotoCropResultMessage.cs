/*
 * Messenger message that carries a PhotoCropResult as its Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using EvriLia.Maui.Models;

namespace EvriLia.Maui.Messages;

public class TmPhotoCropResultMessage : ValueChangedMessage<PhotoCropResult>
{
    public TmPhotoCropResultMessage(PhotoCropResult result) : base(result) 
    {
    }
}
