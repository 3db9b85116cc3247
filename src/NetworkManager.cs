/*
 * Persistent Photon manager for joining online or offline rooms through stored callbacks. Each
 * public operation saves its success and failure actions, then starts a connect or disconnect. The
 * matching Photon callback takes the saved action, clears the field and invokes it once.
 * JoinPrivateRoom connects and then joins or creates a room. JoinOfflineRoom disconnects and then
 * creates a room in offline mode. Leaving a room reloads scene 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;

public class NetworkManager : MonoBehaviourPunCallbacks
{
    [SerializeField]
    protected bool m_forceOfflineTest = false;
    protected System.Action m_onConnect;
    protected System.Action m_onDisconnect;
    protected System.Action m_onRoomSuccess;
    protected System.Action m_onRoomFailure;
    protected System.Action m_onLeftRoom;

    /// <summary>
    /// This is true only in the ConnectedToMasterServer state; inside a room or while connecting it
    /// is false.
    /// </summary>
    public bool Connected => PhotonNetwork.NetworkClientState == ClientState.ConnectedToMasterServer;

    protected TypedLobby m_lobby = new TypedLobby("BeerJam_Lobby", LobbyType.SqlLobby);

    public static NetworkManager Instance { get; private set; }
    /// <summary>
    /// When no room is joined, a fixed town name is returned.
    /// </summary>
    public string RoomName => PhotonNetwork.CurrentRoom == null ? "Villafermento" : PhotonNetwork.CurrentRoom.Name;

    private void Awake()
    {
        // The first instance survives scene loads, and any later copy destroys itself.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        if (Instance != this)
        {
            return;
        }
        // The offline test room is created only when the game starts outside build index 0 and the
        // flag is set.
        if (SceneManager.GetActiveScene().buildIndex != 0)
        {
            if (m_forceOfflineTest)
            {
                JoinOfflineRoom("OfflineTown", null, null);
            }
        }
    }

    /// <summary>
    /// Only one set of room callbacks is stored, so a second call before the first resolves
    /// replaces them.
    /// </summary>
    public void JoinPrivateRoom(string townName, byte maxPlayers, System.Action onSuccess, System.Action onFailure)
    {
        m_onRoomSuccess = onSuccess;
        m_onRoomFailure = onFailure;
        
        TryConnect(() => {
            PhotonNetwork.OfflineMode = false;
            RoomOptions options = RoomOptionsProvider.CreateOptions(false, maxPlayers);
            // The town name is the room name, so the first player creates the room and later
            // players join it. Passing false hides the room from lobby listings.
            PhotonNetwork.JoinOrCreateRoom(townName, options, m_lobby);
        });
    }

    public void JoinOfflineRoom(string townName, System.Action onSuccess, System.Action onFailure)
    {
        m_onRoomSuccess = onSuccess;
        m_onRoomFailure = onFailure;
        // Offline mode is enabled only after the disconnect completes, or at once if the client
        // was not connected.
        TryDisconnect(() =>
        {
            PhotonNetwork.OfflineMode = true;
            RoomOptions options = RoomOptionsProvider.CreateOptions(false, 1);
            PhotonNetwork.CreateRoom(townName, options, m_lobby);
        });
    }

    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
    }

    public void TryConnect(System.Action onConnected)
    {
        m_onConnect = onConnected;
        // If already on the master server, the action runs immediately; otherwise it waits for
        // OnConnectedToMaster.
        if (!Connected)
        {
            PhotonNetwork.GameVersion = "1.0.0";
            PhotonNetwork.AutomaticallySyncScene = true;
            PhotonNetwork.ConnectUsingSettings();
        }
        else
        {
            m_onConnect?.Invoke();
        }
    }

    public void TryDisconnect(System.Action onDisconnected)
    {
        m_onDisconnect = onDisconnected;
        if (Connected)
        {
            PhotonNetwork.Disconnect();
        }
        else
        {
            m_onDisconnect?.Invoke();
        }
    }

    public override void OnConnectedToMaster()
    {
        PhotonNetwork.NickName = "guest";
        // The field is cleared before invoking, so a callback that starts a new connect can store
        // its own action without it being erased.
        var consumer = m_onConnect;
        m_onConnect = null;
        consumer?.Invoke();
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        var consumer = m_onDisconnect;
        m_onDisconnect = null;
        consumer?.Invoke();
    }

    public override void OnJoinedRoom()
    {
        var consumer = m_onRoomSuccess;
        m_onRoomSuccess = null;
        consumer?.Invoke();
        Debug.Log("Room joined");
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        base.OnPlayerEnteredRoom(newPlayer);
    }

    /// <summary>
    /// Create and join failures both call the same stored failure action.
    /// </summary>
    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        var consumer = m_onRoomFailure;
        m_onRoomFailure = null;
        consumer?.Invoke();
        Debug.Log("Create room failed");
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        var consumer = m_onRoomFailure;
        m_onRoomFailure = null;
        consumer?.Invoke();
        Debug.Log("Join room failed");
    }

    /// <summary>
    /// When connected, the object is spawned across the network; otherwise the prefab is loaded
    /// from Resources and instantiated locally.
    /// </summary>
    public T SpawnObject<T>(string resourcesPath, Vector3 position, Quaternion rotation) where T : MonoBehaviourPun
    {
        T spawnedObject;
        if (PhotonNetwork.IsConnected)
        {
            spawnedObject = PhotonNetwork.Instantiate(resourcesPath, position, rotation).GetComponent<T>();
        }
        else
        {
            var prefab = Resources.Load<T>(resourcesPath);
            spawnedObject = GameObject.Instantiate(prefab, position, rotation);
        }
        return spawnedObject;
    }

    public override void OnLeftRoom()
    {
        SceneManager.LoadScene(0);
    }
}
