/*
 * Carries a finished ClientTransferResult to event handlers through Tx.
 */
using System;
using ELTENOR.Library;

namespace LorreTra.ClientModel
{
    public class ClientTransferEventArgs : EventArgs
    {
        public ClientTransferResult Tx { get; }
        public ClientTransferEventArgs(ClientTransferResult tx) => Tx = tx;
    }
}
