// Eigener Support-Code des Projekts, nachgetragen, weil er im ersten Commit fehlte.
using System;
using Gartetix.GartetixX.Data;

namespace Gartetix.GartetixX.Notify
{
    /// <summary>
    /// Inhalt einer Benachrichtigung an andere Programmteile bzw. Clients.
    /// </summary>
    public class Notification
    {
        /// <summary>Absender (Formular oder Methodenname)</summary>
        public object Sender { get; }

        /// <summary>betroffene Entitaet (ID und Typ), falls angegeben</summary>
        public Tuple<int, EntityModelType> Entity { get; }

        /// <summary>ob beim Empfaenger neu geladen werden soll</summary>
        public bool RefreshRequired { get; }

        /// <summary>ob beim Empfaenger eine Meldung angezeigt werden soll</summary>
        public bool ShowMessage { get; }

        /// <param name="aSender">absendendes Formular</param>
        /// <param name="aRefreshRequired">ob beim Empfaenger neu geladen werden soll</param>
        /// <param name="aShowMessage">ob beim Empfaenger eine Meldung angezeigt werden soll</param>
        public Notification(object aSender, bool aRefreshRequired, bool aShowMessage)
        {
            Sender = aSender;
            RefreshRequired = aRefreshRequired;
            ShowMessage = aShowMessage;
        }

        /// <param name="aSender">absendende Methode</param>
        /// <param name="aEntity">betroffene Entitaet (ID und Typ)</param>
        /// <param name="aShowMessage">ob beim Empfaenger eine Meldung angezeigt werden soll</param>
        public Notification(string aSender, Tuple<int, EntityModelType> aEntity, bool aShowMessage)
        {
            Sender = aSender;
            Entity = aEntity;
            RefreshRequired = true;
            ShowMessage = aShowMessage;
        }

        public override string ToString()
        {
            string lSender = Sender as string ?? Sender?.GetType().Name;
            return Entity == null ? lSender : string.Format("{0} ({1} {2})", lSender, Entity.Item2, Entity.Item1);
        }
    }
}
