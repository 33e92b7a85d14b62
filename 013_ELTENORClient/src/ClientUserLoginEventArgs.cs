/*
 * Event data for a user login, carrying the user name and id. The setters are private, so the
 * constructor fixes both values.
 */
using System;
using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    public class ClientUserLoginEventArgs : EventArgs
    {
        public string User { get; private set; }

        public Guid UserId { get; private set; }

        public ClientUserLoginEventArgs(string user, Guid userId)
        {
            User = user;
            UserId = userId;
        }
    }
}
