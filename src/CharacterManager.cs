/*
 * Drives a networked player character. The owning client reads the move input, moves the
 * CharacterController and streams its movement and fishing-line state; remote copies receive those
 * values and use the movement only to pick animation, skin and facing. A bitmask of blocking flags
 * gates input, and clearing a flag is delayed by one frame. Inventory changes, animations, the
 * start of fishing and the return of the line are broadcast through Photon RPCs, with each fish
 * sent by id and resolved on every client through FishDataManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Photon.Pun;
using Spine.Unity;

[RequireComponent(typeof(CharacterController))]
public class CharacterManager : MonoBehaviourPun, IPunObservable
{
    public CharacterBlockingFlags blockingFlag;
    private CharacterController controller;
    public CharacterController Controller
    {
        get { return controller; }
    }

    [SerializeField] private float moveSpeed;
    [Header("Movement")]
    [SerializeField] private Vector2 movement = Vector2.zero;


    [Header("GFX")] 
    [SerializeField] private Animator animator;
    [SerializeField] private SkeletonMecanim skeleton;

    [Header("FishingLine")]
    public FishingLine fishingLine;

    [Header("Inventory")] [SerializeField]
    private PlayerInventory playerInventory;

    [SerializeField] private AudioManager audio;
    public AudioManager Audio
    {
        get { return audio; }
        set { audio = value; }
    }

    public InteractableFish actualFish;
    /// <summary>
    /// Any set bit blocks input; UpdateMovement then forces the owner's movement to zero.
    /// </summary>
    public bool IsInputBlocked => blockingFlag != CharacterBlockingFlags.NOT_BLOCKED;
    private void Start()
    {
        controller = GetComponent<CharacterController>();

        if (photonView.IsMine)
        {
            CharactersSystem.Instance.AddLocalPlayer(this);
            // Only the owning client registers as the local player and centres the camera.
            CameraManager.Instance.CenterCameraPlayer();
        }
        else
        {
            CharactersSystem.Instance.AddOtherPlayer(this);
        }

        Cursor.visible = false;
    }

    private void Update()
    {
        UpdateMovement();
        ApplyGravity();
    }

    private void ApplyGravity()
    {
        if (!controller.isGrounded)
        {
            // Falls at a constant 9.8 units per second while not grounded, with no acceleration;
            // this also runs on remote copies.
            Vector3 dir = Vector3.down * 9.8f;
            controller.Move(dir * Time.deltaTime);
        }
    }

    public void MoveInput(InputAction.CallbackContext ctx)
    {
        if (!photonView.IsMine)
        {
            return;
        }
        
        movement = ctx.ReadValue<Vector2>();
    }
    
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Values are written and read in the same order: movement, launched, hooked, tension,
        // target position. Changing one side without the other misreads the stream.
        if (photonView.IsMine && stream.IsWriting)
        {
            stream.SendNext(movement);

            stream.SendNext(fishingLine.launched);
            stream.SendNext(fishingLine.hooked);
            stream.SendNext(fishingLine.tension);
            stream.SendNext(fishingLine.Target.position);
        }
        else if(!photonView.IsMine && !stream.IsWriting)
        {
            // Remote copies overwrite their movement and line state with the owner's values.
            movement = (Vector2) stream.ReceiveNext();

            fishingLine.launched = (bool) stream.ReceiveNext();
            fishingLine.hooked = (bool) stream.ReceiveNext();
            fishingLine.tension = (bool) stream.ReceiveNext(); 
            fishingLine.Target.position = (Vector3) stream.ReceiveNext();
        }
    }
    
    private void UpdateMovement()
    {
        if (photonView.IsMine)
        {
            if (!IsInputBlocked)
            {
                movement = GlobalInputs.GetAction("Gameplay", "Move").ReadValue<Vector2>();
            }
            else
            {
                movement = Vector2.zero;
            } 
        }

        // On remote copies, movement holds the last received value, so they animate without their
        // controller being moved here.
        var speed = new Vector3(movement.x, 0, movement.y) * (moveSpeed * Time.deltaTime);

        
        if (photonView.IsMine)
        {
            controller.Move(speed);
        }
        animator.SetBool("moving",movement.sqrMagnitude > 0);

        if (movement.y < 0)
        {
            // A diagonal keeps the side skin when it is already showing: (1,-1) from "side" leaves
            // the skin unchanged, while (1,-1) from "front" sets front.
            if (skeleton.skeleton.Skin.Name != "side" || movement.x == 0)
            {
                animator.SetInteger("direction", -1);
                skeleton.skeleton.SetSkin("front");
                skeleton.transform.localScale = new Vector3(1, 1, 1);

                fishingLine.transform.rotation = Quaternion.Euler(0, -20, 0);
            }
        }
        else if (movement.y > 0)
        {
            if (skeleton.skeleton.Skin.Name != "side" || movement.x == 0)
            {
                animator.SetInteger("direction", 1);
                skeleton.skeleton.SetSkin("back");
                skeleton.transform.localScale = new Vector3(1, 1, 1);

                fishingLine.transform.rotation = Quaternion.Euler(0, 200, 0);
            }
        }
        else if (movement.x != 0)
        {
            animator.SetInteger("direction", 0);
            skeleton.skeleton.SetSkin("side");
            // Moving right mirrors the skeleton with a negative x scale.
            if (movement.x > 0)
            {
                skeleton.transform.localScale = new Vector3(-1, 1, 1);
                
                fishingLine.transform.rotation = Quaternion.Euler(0, -70, 0);
            }
            else
            {
                skeleton.transform.localScale = new Vector3(1, 1, 1);

                fishingLine.transform.rotation = Quaternion.Euler(0, 70, 0);
            }

        }


    }

    public void Interact()
    {
        Debug.Log("Interact detected");
    }

    public virtual void SetBlockingFlag(CharacterBlockingFlags flag)
    {
        // Flags accumulate by bitwise OR, so several reasons to block can overlap.
        blockingFlag |= flag;
    }
    
    public virtual void UnsetBlockingFlag(CharacterBlockingFlags flag)
    {
        // After yield null the coroutine resumes after the next frame's Update, so input stays
        // blocked through that frame too.
        StartCoroutine(DelayedUnsetBlockingFlag(flag));
    }
    
    
    
    IEnumerator DelayedUnsetBlockingFlag(CharacterBlockingFlags flag)
    {
        yield return null;
        blockingFlag = blockingFlag & ~flag;
    }

    public virtual bool HasFlagActive(CharacterBlockingFlags flag)
    {
        // Enum.HasFlag returns true only when every bit of flag is set.
        return blockingFlag.HasFlag(flag);
    }

    public CharacterBlockingFlags GetBlockingFlags()
    {
        return this.blockingFlag;
    }

    public void AddFishRPC(FishData fish, int amount)
    {
        // Only the id crosses the network; every client must have the same id registered in
        // FishDataManager, or the lookup throws.
        photonView.RPC("AddFishInternal", RpcTarget.All, fish.Id, amount);
    }

    [PunRPC]
    private void AddFishInternal(int fishId, int amount)
    {
        FishData fish = FishDataManager.Instance.GetFish(fishId);
        playerInventory.AddFish(fish, amount);
    }

    public void RemoveFishRPC(FishData fish, int amount)
    {
        photonView.RPC("RemoveFishInternal", RpcTarget.All, fish.Id, amount);
    }

    [PunRPC]
    private void RemoveFishInternal(int fishId, int amount)
    {
        FishData fish = FishDataManager.Instance.GetFish(fishId);
        playerInventory.RemoveFish(fish, amount);
    }

    [PunRPC]
    public void Push(Vector3 direction, float force, bool stun)
    {
        // Applies the whole displacement in a single Move call; the camera shake runs only on the
        // owning client.
        Controller.Move(direction * force);

        if(photonView.IsMine)
            CameraManager.Instance.CameraShake(1.3f, 0.5f);
    }

    public PlayerInventory GetPlayerInventory()
    {
        return playerInventory;
    }

    public void SetAnimation(string animationState)
    {
        photonView.RPC("SetAnimationInternal", RpcTarget.All, animationState);
    }
    
    [PunRPC]
    protected void SetAnimationInternal(string animationState)
    {
        // The state name appends the current skin: "fishing_start" with skin "side" plays
        // "fishing_start_side".
        animator.Play(animationState + "_" + skeleton.skeleton.Skin.Name);
    }

    public void SetDirection(Vector2 direction)
    {
        if (direction.x > 0)
        {
            skeleton.skeleton.SetSkin("side");
            animator.Play("idle_side");
            animator.SetInteger("direction", 0);
            skeleton.transform.localScale = new Vector3(-1, 1, 1);
        }
        else if (direction.x < 0)
        {
            skeleton.skeleton.SetSkin("side");
            animator.Play("idle_side");
            animator.SetInteger("direction", 0);
            
            skeleton.transform.localScale = new Vector3(1,1,1);
            
        }
        // The vertical checks run after the horizontal ones, so a diagonal such as (1,1) ends with
        // the back skin and scale 1.
        if (direction.y > 0)
        {
            skeleton.skeleton.SetSkin("back");
            animator.Play("idle_back");
            animator.SetInteger("direction", 1);
            skeleton.transform.localScale = new Vector3(1,1,1);
        }
        else if (direction.y < 0)
        {
            skeleton.skeleton.SetSkin("front");
            animator.Play("idle_front");
            animator.SetInteger("direction", -1);
            skeleton.transform.localScale = new Vector3(1,1,1);
            Debug.Log("SkinFront");
        }
    }

    public void StartFishing(Vector2 direction, Vector3 position)
    {
        photonView.RPC("StartFishingInternal", RpcTarget.All, direction, position);
    }
    
    [PunRPC]
    protected void StartFishingInternal(Vector2 direction, Vector3 position)
    {
        // SetDirection runs first so that the skin, and with it the animation name built below,
        // matches the new facing.
        SetDirection(direction);
        fishingLine.LookAt(position);
        // Only the owner sets the block; remote copies read no input in UpdateMovement.
        if(photonView.IsMine)
            SetBlockingFlag(CharacterBlockingFlags.MINIGAME);
        SetAnimationInternal("fishing_start");
    }

    public Coroutine ReturnFishingLine()
    {
        // Other clients run the return through the RPC, while the local call hands back its
        // coroutine so the caller can wait on it.
        photonView.RPC("ReturnFishingLineRPC", RpcTarget.Others);
        return fishingLine.Return();
    }
    
    [PunRPC]
    private void ReturnFishingLineRPC()
    {
        fishingLine.Return();
    }
}
