using System;
using System.Collections.Generic;
using System.ServiceModel;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Notification
{
    /// <summary>
    /// WCF contract for delivering email and literature requests; its namespace sits under
    /// Core/Notification.
    /// </summary>
    [ServiceContract(Namespace = "http://www.fenmebex.com/BRIVOVEX/Core/Notification/INotificationDelivery")]
    [WCF("Core/NotificationDelivery.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet]
    public interface INotificationDelivery
    {
        /// <summary>
        /// Send an email, no attachments
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="SmtpServer"></param>
        /// <param name="To"></param>
        /// <param name="From"></param>
        /// <param name="Subject"></param>
        /// <param name="Body"></param>
        /// <param name="Cc"></param>
        /// <param name="Bcc"></param>
        /// <param name="IsHTML"></param>
        /// <returns></returns>
        [OperationContract]
        NotificationResult SendEmailNoAttachments(String Token, String SmtpServer, String To, String From, String Subject, String Body, String Cc, String Bcc, bool IsHTML = false);

        /// <summary>
        /// Send an email, and attachments
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="SmtpServer"></param>
        /// <param name="To"></param>
        /// <param name="From"></param>
        /// <param name="Subject"></param>
        /// <param name="Body"></param>
        /// <param name="Cc"></param>
        /// <param name="Bcc"></param>
        /// <param name="Attachments"></param>
        /// <param name="IsHTML"></param>
        /// <returns></returns>
        [OperationContract]
        NotificationResult SendEmailWithAttachments(String Token, String SmtpServer, String To, String From, String Subject, String Body, String Cc, String Bcc, List<NotificationAttachment> Attachments, bool IsHTML = false);

        /// <summary>
        /// Send Request for literature (physical literature or CD) to CSD
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="LiteratureTo"></param>
        /// <param name="LiteratureAttn"></param>
        /// <param name="LiteraturePostalAddress"></param>
        /// <param name="LiteratureCity"></param>
        /// <param name="LiteratureStateProvince"></param>
        /// <param name="LiteraturePostalCode"></param>
        /// <param name="LiteratureToSend"></param>
        /// <returns>id of the email in the DB</returns>
        [OperationContract]
        NotificationResult RegisterLiteratureRequest(String Token, String LiteratureTo, String LiteratureAttn, String LiteraturePostalAddress, String LiteratureCity, String LiteratureStateProvince, String LiteraturePostalCode, String LiteratureToSend);

        /// <summary>
        /// Save a Notification Message to the database
        /// </summary>
        /// <param name="notificationMessage"></param>
        /// <returns>ID of notification message</returns>
        [OperationContract]
        long SaveMessage(dsdNotification notificationMessage, bool UnlockAfterSave, string Token);

        /// <summary>
        /// Loads one notification by its ID.
        /// </summary>
        [OperationContract]
        dsdNotification LoadNotification(string Token, Int64 NotificationID);
    }
}
