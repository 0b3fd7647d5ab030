/*
 * Wraps one IPv4 TCP client socket in the SocketAsyncEventArgs pattern and reports connect,
 * receive, send and disconnect through events. Connect starts an async connect, and every
 * completion, whether the socket raises it or a synchronous finish calls it directly, goes through
 * OnAsycnOperationCompleted, which routes by LastOperation. After a successful connect, the same
 * args object switches to the large receive buffer and stays in a receive loop until an error or a
 * zero-byte read ends it. Events are queued on UnityMainThreadDispatcher, because completions run
 * on thread-pool threads and handlers may touch Unity objects.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;

public class AsyncTCPConnection
{
    #region Connect

    public IPEndPoint ipEndPoint;

    /// <summary>
    /// False before the first Connect and after Disconnect has dropped the socket; otherwise it
    /// follows the socket's own state.
    /// </summary>
    public bool Connected { get { return m_connection == null ? false : m_connection.Connected; } }

    /// <summary>
    /// The host must be an IP address literal, since IPAddress.Parse does not resolve names. The
    /// method returns before the connect finishes: success is reported through connectEvent and
    /// failure through disconnectEvent.
    /// </summary>
    public void Connect(string host, int port)
    {
        if (Connected)
        {
            throw new AsyncTCPConnectionException("can't connect - already connected");
        }  
        m_connection = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        ipEndPoint = new IPEndPoint(IPAddress.Parse(host), port);
        // Fresh args for each connection: the last ones carry the receive buffer, which the
        // connect would send, and may still be busy with the last connection's receive.
        m_connectionAsyncArgs.Completed -= OnAsycnOperationCompleted;
        m_connectionAsyncArgs = new SocketAsyncEventArgs();
        m_connectionAsyncArgs.Completed += OnAsycnOperationCompleted;
        m_connectionAsyncArgs.RemoteEndPoint = ipEndPoint;
        
        Debug.LogFormat("{0} - AsyncTCPClient: trying connect to {1}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), ipEndPoint.Address);
        // ConnectAsync returns false when it finished synchronously and then raises no Completed
        // event, so the result is handled here directly.
        if (!m_connection.ConnectAsync(m_connectionAsyncArgs))
        {
            OnAsycnOperationCompleted(null, m_connectionAsyncArgs);
        }
    }

    private void OnConnected(SocketAsyncEventArgs eventArgs)
    {
        if (eventArgs.SocketError == SocketError.Success)
        {
            try
            {
                Debug.LogFormat("{0} - AsyncTCPClient: connected", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"));
                // The connect args are reused for the receive loop, so the buffer is attached only
                // now that the connect has completed.
                m_connectionAsyncArgs.SetBuffer(m_connectionBuff, 0, m_connectionBuff.Length);
                // Receiving starts before connectEvent is queued, so received data may reach the
                // dispatcher queue ahead of the connect notification.
                Receive(m_connectionAsyncArgs);
                if (connectEvent != null)
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        connectEvent();
                    });
                }                
            }
            catch(Exception e)
            {
                Debug.LogErrorFormat("connection error {0}", e.Message);
            }
        }
        else
        {
            Debug.LogFormat("{0} - AsyncTCPClient: connection attempt failed - {1}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), eventArgs.SocketError.ToString());
            // A failed attempt also goes through Disconnect, so listeners get disconnectEvent
            // rather than a separate failure event.
            Disconnect();
        }
    }

    public event Action connectEvent;

    #endregion

    #region Receive

    private void Receive(SocketAsyncEventArgs eventArgs)
    {
        if (!Connected)
        {
            Debug.LogError("can't receive - not connected");
            return;
        }
        // A synchronous completion is handled on the pool, so that Receive and OnReceive don't
        // recurse while data keeps arriving.
        if (!m_connection.ReceiveAsync(m_connectionAsyncArgs))
        {
            System.Threading.ThreadPool.QueueUserWorkItem(state => OnAsycnOperationCompleted(null, (SocketAsyncEventArgs)state), m_connectionAsyncArgs);
        }
        Debug.LogFormat("{0} - AsyncTCPClient: ready to receive data", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"));
    }

    /// <summary>
    /// A zero-byte read means the remote side closed, and like any socket error it ends the loop
    /// through Disconnect. Handlers get raw chunks as they arrive, each at most the buffer size;
    /// nothing here splits or joins messages.
    /// </summary>
    private void OnReceive(SocketAsyncEventArgs eventArgs)
    {
        if (eventArgs.SocketError == SocketError.Success && eventArgs.BytesTransferred > 0)
        {
            try
            {
                Debug.LogFormat("{0} - AsyncTCPClient: received {1} bytes", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), eventArgs.BytesTransferred);
                if (receiveEvent != null)
                {
                    // The data is copied because the next receive, started before the queued
                    // handler runs on the main thread, overwrites the shared buffer.
                    byte[] receiveData = new byte[eventArgs.BytesTransferred];
                    Buffer.BlockCopy(eventArgs.Buffer, 0, receiveData, 0, eventArgs.BytesTransferred);
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        receiveEvent(receiveData);
                    });
                }
                Receive(eventArgs);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("receiving error {0}", e.Message);
                // Receiving continues after an exception, so one failing step does not stop the
                // loop.
                Receive(eventArgs);
            }
            
        }
        else
        {
            Debug.LogFormat("{0} - AsyncTCPClient: connection closed by remote host", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), eventArgs.SocketError);
            Disconnect();
        }
    }

    public event Action<byte[]> receiveEvent;

    #endregion

    #region Send

    /// <summary>
    /// Each send gets its own args object, which OnSend disposes, so several sends can be in flight
    /// without sharing state.
    /// </summary>
    public void Send(byte[] data)
    {
        if (!Connected)
        {
            throw new AsyncTCPConnectionException("can't send data - not connected");
        }

        SocketAsyncEventArgs eventArgs = new SocketAsyncEventArgs();
        eventArgs.SetBuffer(data, 0, data.Length);
        eventArgs.Completed += OnAsycnOperationCompleted;

        Debug.LogFormat("{0} - AsyncTCPClient: trying to send {1} bytes", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), data.Length);
        if (!m_connection.SendAsync(eventArgs))
        {
            OnAsycnOperationCompleted(null, eventArgs);
        }
    }

    private void OnSend(SocketAsyncEventArgs eventArgs)
    {
        if (eventArgs.SocketError == SocketError.Success)
        {
            Debug.LogFormat("{0} - AsyncTCPClient: {1} bytes was successfully sent", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), eventArgs.BytesTransferred);
            if (sendEvent != null)
            {
                // Copies the first BytesTransferred bytes of the caller's array, so the handler
                // gets an array of its own.
                byte[] sendData = new byte[eventArgs.BytesTransferred];
                Buffer.BlockCopy(eventArgs.Buffer, 0, sendData, 0, eventArgs.BytesTransferred);
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    sendEvent(sendData);
                });
            }
        }
        else
        {
            Debug.LogFormat("{0} - AsyncTCPClient: connection closed by remote host", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), eventArgs.SocketError);
            Disconnect();
        }
        eventArgs.Dispose();
    }

    public event Action<byte[]> sendEvent;

    #endregion

    #region Disconnect

    /// <summary>
    /// The socket is closed and dropped only while it reports Connected, but disconnectEvent is
    /// queued on every call, including after a failed connect.
    /// </summary>
    public void Disconnect()
    {
        if (m_connection != null && m_connection.Connected)
        {
            m_connection.Disconnect(false);
            m_connection.Close();
            m_connection = null;
        }
        Debug.LogFormat("{0} - AsyncTCPClient: disconnect", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"));
        if (disconnectEvent != null)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                disconnectEvent();
            });
        }
    }

    public event Action disconnectEvent;

    #endregion

    #region Async callbacks

    /// <summary>
    /// The sender is null on a direct call after a synchronous completion. Operations other than
    /// connect, receive and send are ignored.
    /// </summary>
    private void OnAsycnOperationCompleted(object sender, SocketAsyncEventArgs eventArgs)
    {
        switch (eventArgs.LastOperation)
        {
            case SocketAsyncOperation.Connect:
                OnConnected(eventArgs);
                break;
            case SocketAsyncOperation.Receive:
                OnReceive(eventArgs);
                break;
            case SocketAsyncOperation.Send:
                OnSend(eventArgs);
                break;
        }
    }

    #endregion

    private Socket m_connection;

    private SocketAsyncEventArgs m_connectionAsyncArgs = new SocketAsyncEventArgs();

    /// <summary>
    /// A single receive reads at most 1,024,000 bytes into this buffer.
    /// </summary>
    private byte[] m_connectionBuff = new byte[1024000];

    public AsyncTCPConnection()
    {
        // Connect unsubscribes the old args before replacing them, so each args object carries
        // exactly one subscription.
        m_connectionAsyncArgs.Completed += OnAsycnOperationCompleted;
    }
}
