/*
 * Wander state. The animal roams random NavMesh points around its spawn at wanderSpeed, waiting 3
 * to 7 s at each point. It switches to Chase when the nearest player comes within detectionRadius.
 * Each time it leaves, a 10 s grace period is set before it can detect a player again.
 */
using UnityEngine;
using UnityEngine.AI;

public class WildAnimal_Wander : WildAnimalState
{
    protected Vector3 origin;
    protected float refreshTimer;
    protected float chaseTimer;

    public WildAnimal_Wander(WildAnimal owner) : base(owner)
    {
    }

    public override void SetUp()
    {
        origin = m_owner.transform.position;
    }

    public override void Enter()
    {
        if(m_owner.smokeVFX != null)
        {
            var em = m_owner.smokeVFX.emission;
            em.rateOverDistance = 3;
        }

        m_owner.Agent.speed = m_owner.wanderSpeed;
        ChangeDestination();
    }

    public override void Exit()
    {
        // Set on leaving, so after a chase or flee, Wander ignores players for 10 s.
        chaseTimer = 10;
    }

    public override void Tick(float deltaTime)
    {
        // The wait only counts down while the agent is idle, with no path and none being computed.
        if (!m_owner.Agent.hasPath && !m_owner.Agent.pathPending)
        {
            refreshTimer -= deltaTime;

            if (refreshTimer <= 0)
            {
                ChangeDestination();
            }
        }

        m_owner.Animator.SetBool("moving", m_owner.Agent.velocity.sqrMagnitude > 0);
        m_owner.Animator.SetBool("chasing", false);

        m_owner.transform.localScale = new Vector3(-Mathf.Sign(m_owner.Agent.velocity.x), 1, 1);

        chaseTimer -= Time.deltaTime;

        CharacterManager nearestPlayer = Singleton<CharactersSystem>.Instance.GetNearestCharacter(m_owner.transform.position);
        if (chaseTimer <= 0 && nearestPlayer != null)
        {
            // The detection check uses squared distances. For example, with detectionRadius 5, the
            // player must be within 25 squared units.
            if ((m_owner.transform.position - nearestPlayer.transform.position).sqrMagnitude <= (m_owner.detectionRadius * m_owner.detectionRadius))
            {
                m_owner.SwitchState(eWildAnimalState.Chase);
            }
        }
    }

    void ChangeDestination()
    {
        m_owner.Agent.isStopped = false;
        // Picking a new target resets the idle wait to 3 to 7 s.
        refreshTimer = Random.Range(3f, 7f);
        m_owner.Agent.SetDestination(GetRandomNavMeshPoint());
    }

    Vector3 GetRandomNavMeshPoint()
    {
        NavMeshHit hit;
        // Samples the NavMesh within walkRadius of a random point around the origin, on area mask
        // 1.
        NavMesh.SamplePosition(Random.insideUnitSphere * m_owner.walkRadius + origin, out hit, m_owner.walkRadius, 1);
        return hit.position;
    }
}
