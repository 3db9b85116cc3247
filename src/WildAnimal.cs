/*
 * Runs a networked animal that wanders, chases the nearest player to steal a fish, then flees.
 * Only the Photon owner enables the NavMeshAgent, builds the Wander, Chase and Flee states and
 * ticks the current one each frame. Other clients are driven by serialized alert and animator
 * flags. RPCs show the alert, make the push on the attacked player, and show or hide the stolen
 * fish on every client.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class WildAnimal : MonoBehaviourPun, IPunObservable
{
    [SpaceAttribute]
    public float waitTimeBeforeChase = 0.5f;
    public float walkRadius;
    public float wanderSpeed;
    public float chaseSpeed;
    public float fleeSpeed;

    [SpaceAttribute]
    public float detectionRadius;

    public float loseTargetRadius;
    public float fleeRadius;
    public FishData heldFish;
    public GameObject heldFishPivot;

    [SpaceAttribute]
    public float attackRadius;

    public float attackCooldown;
    public float fleeCooldown;
    public float fleeDropItemCooldown;

    [SpaceAttribute]
    public GameObject alertIcon;

    [SpaceAttribute]
    public Transform[] destinations;

    [SpaceAttribute]
    public ParticleSystem smokeVFX;

    /// <summary>
    /// Only built on the owning client; other clients never create states.
    /// </summary>
    Dictionary<eWildAnimalState, WildAnimalState> m_states;
    WildAnimalState m_currentState;

    public NavMeshAgent Agent { get; private set; }
    public Vector3 Origin { get; private set; }

    [Header("GFX")]
    [SerializeField]private Animator animator;

    public Animator Animator => animator;

    [SerializeField] private AudioClip[] chaseClips;
    public AudioClip[] ChaseClips { get => chaseClips; set => chaseClips = value; }

    [SerializeField] private GameObject attackVFX;
    [SerializeField] private Transform attackVFXPos;

    void Awake()
    {
        Agent = GetComponent<NavMeshAgent>();
    }

    void Start()
    {
        // Only the owner simulates movement. The agent is disabled elsewhere so it does not fight
        // the synced position.
        if(photonView.IsMine)
        {
            Agent.enabled = true;
            Origin = transform.position;
            // States must exist before SwitchState, which looks them up by id.
            SetUpStates();
            SwitchState(eWildAnimalState.Wander);
        }
        else
        {
            Agent.enabled = false;
        }
    }

    void SetUpStates()
    {
        m_states = new Dictionary<eWildAnimalState, WildAnimalState>();
        m_states.Add(eWildAnimalState.Wander, new WildAnimal_Wander(this));
        m_states.Add(eWildAnimalState.Chase, new WildAnimal_Chase(this));
        m_states.Add(eWildAnimalState.Flee, new WildAnimal_Flee(this));

        // SetUp runs once per state. Wander and Flee store their origin here, from the spawn
        // position.
        foreach (WildAnimalState state in m_states.Values)
        {
            state.SetUp();
        }
    }

    /// <summary>
    /// Exit on the old state always runs before Enter on the new one. On the first call there is no
    /// old state.
    /// </summary>
    public void SwitchState(eWildAnimalState stateId)
    {
        WildAnimalState newState = m_states[stateId];

        if (m_currentState != null)
        {
            m_currentState.Exit();
        }

        m_currentState = newState;
        m_currentState.Enter();
    }

    public void AttackPlayer(CharacterManager nearestPlayer, bool stunPlayer)
    {
        Debug.Log("Attack!");
        // The push direction points from the animal to the player. The strength is fixed at 1.5.
        Vector3 dir = (nearestPlayer.transform.position - transform.position).normalized;
        float dist = 1.5f;
        Instantiate(attackVFX, attackVFXPos.position, Quaternion.identity);

        // The push RPC goes out only when the player has nothing in actualFish.
        if (nearestPlayer.actualFish == null)
        {
            nearestPlayer.photonView.RPC("Push", RpcTarget.All, dir, dist, stunPlayer);
        }
    }

    void Update()
    {
        if (!photonView.IsMine)
            return;

        if (m_currentState != null)
        {
            m_currentState.Tick(Time.deltaTime);
        }
    }

    /// <summary>
    /// Reads must happen in the same order as the writes: alert visibility, then moving, then
    /// chasing.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (photonView.IsMine && stream.IsWriting)
        {
            stream.SendNext(alertIcon.activeSelf);
            stream.SendNext(Animator.GetBool("moving"));
            stream.SendNext(Animator.GetBool("chasing"));
        }
        else if (!photonView.IsMine && stream.IsReading)
        {
            bool showAlert = (bool)stream.ReceiveNext();

            // Only toggles the icon on change, so the appear animation started by
            // ShowAlertInternal is not reset every update.
            if (showAlert != alertIcon.activeSelf)
            {
                alertIcon.SetActive(showAlert);
            }
            
            Animator.SetBool("moving",(bool)stream.ReceiveNext());
            Animator.SetBool("chasing", (bool)stream.ReceiveNext());
        }
    }

    #region ShowAlert

    public void ShowAlertRPC()
    {
        photonView.RPC(nameof(ShowAlertInternal), RpcTarget.All);
    }

    [PunRPC]
    void ShowAlertInternal()
    {
        alertIcon.SetActive(true);
        alertIcon.GetComponent<Animator>().Play("appear");
        Animator.SetTrigger("attack");
        // Each client plays a random chase clip at 0.15 volume through its own local player's
        // audio.
        Singleton<CharactersSystem>.Instance.LocalPlayer.Audio.PlaySFXClip(ChaseClips[UnityEngine.Random.Range(0, ChaseClips.Length)], 0.15f);
    }

    #endregion ShowAlert

    #region FishStuff

    public void FishStolenRPC(FishData fish)
    {
        // Only the fish Id goes over the network. Each client looks up the full data through
        // FishDataManager.
        photonView.RPC(nameof(FishStolenInternal), RpcTarget.All, fish.Id);
    }

    [PunRPC]
    protected void FishStolenInternal(int fishId)
    {
        FishData fish = MonoSingleton<FishDataManager>.Instance.GetFish(fishId);

        heldFishPivot.GetComponent<SpriteRenderer>().sprite = fish.Icon;
        heldFishPivot.SetActive(true);
    }

    public void FishDroppedRPC()
    {
        photonView.RPC(nameof(FishDroppedInternal), RpcTarget.All);

    }

    [PunRPC]
    protected void FishDroppedInternal()
    {
        heldFishPivot.GetComponent<SpriteRenderer>().sprite = null;
        heldFishPivot.SetActive(false);
    }

    #endregion FishStuff
}
