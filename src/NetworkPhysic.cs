/*
 * Sets a rigidbody's velocity locally and, in network games, sends it to the other peers through
 * an RPC that applies the same value.
 */
using UnityEngine;

class NetworkPhysic : Script
{
    public void SetVelocity(Vector3 velocity)
    {
        GetComponent<Rigidbody>().velocity = velocity;
        if (NetworkLogic.IsNetworkGame()) GetComponent<NetworkView>().RPC("ReceiveVelocityRPC", RPCMode.Others, velocity);
    }

    [RPC]
    private void ReceiveVelocityRPC(Vector3 velocity)
    {
        GetComponent<Rigidbody>().velocity = velocity;
    }
}
