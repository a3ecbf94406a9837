// Import du Field Messaging Firebase

global using Android.App;
global using Firebase;
global using Firebase.Messaging;
global using Android.Content;
global using System;
global using System.Collections.Generic;
global using Android.Gms.Extensions;
global using AndroidX.Core.App;
global using Java.Util;
global using Newtonsoft.Json;
global using System.Diagnostics.CodeAnalysis;
using CalsaVex.Application.Mobile.Navigator.Bravatra;


/// <summary>
/// The exported service with the MESSAGING_EVENT filter is how Firebase delivers messages and new
/// tokens to the app.
/// </summary>
[Service(Exported = true), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
[RequiresUnreferencedCode("This method uses dynamic features and may break functionality when trimming application code.")]

public class MessagingService : FirebaseMessagingService
{
    public override void OnMessageReceived(RemoteMessage message)
    {
        base.OnMessageReceived(message);

        // A copy of the payload data, or null when the message has none.
        Dictionary<string, string>? data =
        message?.Data != null ? new Dictionary<string, string>(message.Data) : null;

        var notification = message!.GetNotification();
        // A notification payload becomes a local notification carrying the data for its tap; a
        // data-only message goes straight to the page's receiveData.
        if (notification is not null)
        {
            ToolsService.ShowNotification(notification.Body ?? string.Empty, notification.Title ?? string.Empty, data);
        }
        else if (data is not null)
        {
            ToolsService.UpdateData(data);
        }
    }


    public override void OnNewToken(string token)
    {
        base.OnNewToken(token);
        // The new token reaches the page as {"token":"..."} only while ToolsService holds an
        // Activity context.
        ToolsService.CallJsFunctionWithJson("updateAppSubscriptionOnServer", new { token });
    }
}
