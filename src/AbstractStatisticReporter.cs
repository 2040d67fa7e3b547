/*
 * Sends each game update to a statistics host as a UTF-8 JSON datagram over UDP. Init must run
 * before Write: it resolves the configured host through DNS, keeps the first address it returns,
 * targets port 8044 and creates the client. If a send throws, statistics are switched off
 * globally. Shutdown closes and clears the client.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

using UnityEngine;


/// <summary>
/// Base contract for statistics sinks: Init prepares the sink, Write emits one GameUpdate, and
/// Shutdown releases it.
/// </summary>
public abstract class AbstractStatisticReporter
{

    public abstract void Write(GameUpdate gameUpdate);

    public abstract void Init();

    public abstract void Shutdown();
}


class SplunkUdpReporter : AbstractStatisticReporter
{

    private IPEndPoint remoteEndPoint;

    private UdpClient client;

    private static List<WWW> wwwRequests = new List<WWW>();

    public SplunkUdpReporter()
    {
    }


    public override void Write(GameUpdate gameUpdate)
    {
        string jsonData = gameUpdate.Serialize();

        byte[] sendData = Encoding.UTF8.GetBytes(jsonData.ToCharArray());

        try
        {
            client.Send(sendData, sendData.Length, remoteEndPoint);

        }
        catch (Exception e)
        {
            Debug.Log("Failed to flush stats:" + e);
            // The exception is logged and swallowed rather than rethrown, and this shared flag is
            // turned off instead.
            GlobalSetup.StatisticEnabled = false;

        }

    }

    public override void Init()
    {
        IPHostEntry host;
        IPAddress address;

        host = Dns.GetHostEntry(GlobalSetup.StatisticsHost);

        // Only the first resolved address is used, whatever its address family.
        address = host.AddressList[0];

        remoteEndPoint = new IPEndPoint(address, 8044);

        client = new UdpClient();
    }

    public override void Shutdown()
    {
        if (client != null)
        {
            client.Close();
            // Clearing the field makes a second Shutdown call do nothing.
            client = null;
        }

    }
}
