/*
 * Chase state. On entry it raises the alert and holds still for waitTimeBeforeChase. It then
 * re-targets the nearest player every 0.25 s. It gives up and goes back to Wander when the target
 * is beyond loseTargetRadius or 10 s pass. Within attackRadius it tries to steal a fish, attacks
 * and switches to Flee.
 */
using UnityEngine;

public class WildAnimal_Chase : WildAnimalState
{
    protected float refreshTimer;
    protected float cooldownTimer;

    private float chaseTimer;
    /// <summary>
    /// The chase is cut off after this many seconds, even when the player stays in range.
    /// </summary>
    private float chaseTime = 10;

    public WildAnimal_Chase(WildAnimal owner) : base(owner)
    {
    }

    public override void SetUp()
    {
    }

    public override void Enter()
    {
        if(m_owner.smokeVFX!= null)
        {
            var em = m_owner.smokeVFX.emission;
            em.rateOverDistance = 10;
        }

        m_owner.ShowAlertRPC();

        cooldownTimer = m_owner.waitTimeBeforeChase;
        m_owner.Agent.speed = m_owner.chaseSpeed;
        // The agent stays stopped through the alert wait; ChangeDestination starts it moving
        // again.
        m_owner.Agent.isStopped = true;

        chaseTimer = chaseTime;
    }

    public override void Exit()
    {
        m_owner.alertIcon.SetActive(false);
    }

    public override void Tick(float deltaTime)
    {
        CharacterManager nearestPlayer = Singleton<CharactersSystem>.Instance.GetNearestCharacter(m_owner.transform.position);
        m_owner.Animator.SetBool("moving", m_owner.Agent.velocity.sqrMagnitude > 0);
        m_owner.Animator.SetBool("chasing", true);

        if (nearestPlayer != null)
            m_owner.transform.localScale = new Vector3(-Mathf.Sign(nearestPlayer.transform.position.x - m_owner.transform.position.x), 1, 1);

        // During the alert wait, nothing else is checked. When the timer drops below zero, the
        // icon is hidden and the first destination is set.
        if (cooldownTimer > 0)
        {
            cooldownTimer -= deltaTime;

            if (cooldownTimer < 0)
            {
                m_owner.alertIcon.SetActive(false);
                ChangeDestination();
            }
            return;
        }

        refreshTimer -= deltaTime;

        // A tick that refreshes the destination skips the distance checks until the next frame.
        if (refreshTimer <= 0)
        {
            ChangeDestination();
            return;
        }

        if (nearestPlayer == null)
        {
            m_owner.SwitchState(eWildAnimalState.Wander);
            return;
        }

        Vector3 d = m_owner.transform.position - nearestPlayer.transform.position;
        float deltaSquaredMagnitude = d.sqrMagnitude;

        chaseTimer -= Time.deltaTime;
        // Squared distances avoid a square root. For example, with loseTargetRadius 10, the target
        // is lost beyond 100 squared units.
        if (deltaSquaredMagnitude > (m_owner.loseTargetRadius * m_owner.loseTargetRadius) || chaseTimer <= 0)
        {
            m_owner.SwitchState(eWildAnimalState.Wander);
            return;
        }

        if (deltaSquaredMagnitude <= (m_owner.attackRadius * m_owner.attackRadius))
        {
            // Switches to Flee even when nothing was stolen, in which case heldFish is null.
            m_owner.heldFish = Steal(nearestPlayer);
            m_owner.SwitchState(eWildAnimalState.Flee);
        }
    }

    void ChangeDestination()
    {
        m_owner.Agent.isStopped = false;
        refreshTimer = 0.25f;
        CharacterManager nearestPlayer = Singleton<CharactersSystem>.Instance.GetNearestCharacter(m_owner.transform.position);

        if(nearestPlayer != null)
        {
            m_owner.Agent.SetDestination(nearestPlayer.transform.position);
        }
    }

    private FishData Steal(CharacterManager nearestPlayer)
    {
        if (nearestPlayer == null)
            return null;

        FishData fishData = null;
        PlayerInventory playerFishes = nearestPlayer.GetPlayerInventory();

        if (playerFishes.fishes.Count > 0)
        {
            // Picks a uniformly random slot from the player's inventory.
            fishData = playerFishes.fishes[UnityEngine.Random.Range(0, playerFishes.fishes.Count)].fishData;
        }

        if (fishData != null)
        {
            m_owner.FishStolenRPC(fishData);
            // The fish is shown on the animal on every client before one unit is taken from the
            // player.
            nearestPlayer.RemoveFishRPC(fishData, 1);
        }

        // The stun flag is true only when no fish was taken.
        m_owner.AttackPlayer(nearestPlayer, fishData==null);
        return fishData;
    }
}
