/*
 * Flee state. The animal runs to random NavMesh points around its spawn position at fleeSpeed. It
 * drops its held fish as a networked pickup once fleeDropItemCooldown passes, and returns to
 * Wander after fleeCooldown.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.AI;

public class WildAnimal_Flee : WildAnimalState
{
    protected Vector3 origin;
    protected float refreshTimer;
    protected float fleeTimer;
    protected float dropTimer;

    public WildAnimal_Flee(WildAnimal owner) : base(owner)
    {
    }

    public override void SetUp()
    {
        // The origin is stored once at setup, so flee points are picked around the spawn position,
        // not where the chase ended.
        origin = m_owner.transform.position;
    }

    public override void Enter()
    {
        if (m_owner.smokeVFX != null)
        {
            var em = m_owner.smokeVFX.emission;
            em.rateOverDistance = 10;
        }

        m_owner.Agent.speed = m_owner.fleeSpeed;
        dropTimer = m_owner.fleeDropItemCooldown;
        fleeTimer = m_owner.fleeCooldown;
        ChangeDestination();
    }

    public override void Exit()
    {
    }

    public override void Tick(float deltaTime)
    {
        m_owner.Animator.SetBool("moving", m_owner.Agent.velocity.sqrMagnitude > 0);
        m_owner.Animator.SetBool("chasing", true);

        // Faces the way it moves, using the same sign-based flip as the other states.
        m_owner.transform.localScale = new Vector3(-Mathf.Sign(m_owner.Agent.velocity.x), 1, 1);

        // Picks a new point every 5 s, or sooner once the agent has no path.
        if (refreshTimer <= 0 || !m_owner.Agent.hasPath)
        {
            ChangeDestination();
        }
        else
        {
            refreshTimer -= deltaTime;
        }

        // Once dropTimer reaches zero, this branch runs on every later tick until the state
        // switches.
        if (dropTimer <= 0)
        {
            if (m_owner.heldFish != null)
            {
                Debug.Log("Drop!");

                Drop();
            }
            else
            {
                Debug.Log("no fish? wtf");
            }
        }
        else
        {
            dropTimer -= deltaTime;
        }

        if (fleeTimer <= 0)
        {
            m_owner.SwitchState(eWildAnimalState.Wander);
        }
        else
        {
            fleeTimer -= deltaTime;
        }
    }

    void ChangeDestination()
    {
        m_owner.Agent.isStopped = false;
        refreshTimer = 5;
        CharacterManager characterManager = Singleton<CharactersSystem>.Instance.GetNearestCharacter(m_owner.transform.position);

        // A new point is only picked while some player exists.
        if (characterManager != null)
        {
            m_owner.Agent.SetDestination(GetRandomNavMeshPoint());
        }
    }

    Vector3 GetRandomNavMeshPoint()
    {
        NavMeshHit hit;
        // Samples the NavMesh near a random point within walkRadius of the origin, searching up to
        // walkRadius away with area mask 1.
        NavMesh.SamplePosition(Random.insideUnitSphere * m_owner.walkRadius + origin, out hit, m_owner.walkRadius, 1);
        return hit.position;
    }

    void Drop()
    {
        Debug.Log("Drop!!");
        if (m_owner.heldFish != null)
        {
            // PhotonNetwork.Instantiate loads the FishPickable prefab by resource name, so a
            // prefab with that name must be loadable.
            GameObject obj = PhotonNetwork.Instantiate("FishPickable", m_owner.transform.position, Quaternion.identity);
            obj.GetComponent<FishPickable>().SetDataRPC(m_owner.heldFish);
        }

        // Clearing the fish and hiding the pivot on every client happen even when no pickup was
        // spawned.
        m_owner.heldFish = null;
        m_owner.FishDroppedRPC();
    }
}
