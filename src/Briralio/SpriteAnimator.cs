/*
 * Drives a SpriteRenderer from AnimationTemplate sprite lists using a stack of layers in
 * playingAnimations, where the last entry is the one shown. Looping animations advance in Update
 * from a frame counter. Non-looping runs, such as attacks and hits on layer 1, step in a coroutine
 * that fires frame triggers and pops the layer at its last frame, falling back to the layer
 * beneath. The action overrides map game actions onto Play calls, and most of them are empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
    public class SpriteAnimator : AnimationHandler
    {
        public SpriteRenderer spriteRenderer;
        public AnimationTemplate[] animations;
        /// <summary>
        /// Played on layer 0 each time the component is enabled.
        /// </summary>
        internal AnimationTriggerType startAnimation;

        /// <summary>
        /// Index equals layer, but Play and ForcePlay only append at the end, so asking for layer 3
        /// with one entry lands at index 1.
        /// </summary>
        private List<AnimationTriggerType> playingAnimations;
        public bool isPlaying { get; private set; }
        internal AnimationTriggerType CurrentAnimationType => playingAnimations != null && playingAnimations.Count > 0 ? playingAnimations[playingAnimations.Count - 1] : AnimationTriggerType.None;

        /// <summary>
        /// Frame position used only by the looping path in Update.
        /// </summary>
        private float animationTime;
        private Coroutine playRoutine;

        public int CurrentFrame { get; private set; }
        public bool ShouldLoop { get; private set; }

        protected override void AwakeSetup()
        {
            playingAnimations = new List<AnimationTriggerType>(2);

            if (!spriteRenderer)
            {
                spriteRenderer = GetComponent<SpriteRenderer>();
            }
        }

        protected override void StartSetup()
        {
            
        }

        private void OnEnable()
        {
            // A one-shot run stopped by deactivation starts again from its current frame.
            if (!ShouldLoop && playingAnimations.Count > 0)
            {
                RestartRun(GetAnimation(CurrentAnimationType), CurrentFrame);
            }
            // Only takes effect when the stack is empty or its top is layer 0 holding a different
            // type.
            Play(startAnimation);
        }

        private void OnDisable()
        {
            isPlaying = false;
        }

        private void Update()
        {
            var currentAnimation = GetAnimation(CurrentAnimationType);

            // Non-looping runs are stepped by PlayAnimation.
            if (!currentAnimation || !ShouldLoop)
            {
                return;
            }

            // animationTime counts frames, not seconds: at 12 fps, 0.5 s adds 6. It is set to the
            // start frame whenever the top layer changes.
            animationTime += Time.deltaTime * currentAnimation.fps;
            // The modulo wraps the frame index of a looping animation; 14.7 frames into a
            // 6-sprite animation shows sprite 2.
            UpdateSprite(currentAnimation, (int)(animationTime % currentAnimation.sprites.Length));
        }

        internal void Play(AnimationTriggerType type, int layer = 0, bool loop = true, int startFrame = 0)
        {
            AnimationTemplate animation = GetAnimation(type);

            if (animation != null)
            {
                // Acts only for a new top layer or a different type on the current top;
                // re-requesting the shown animation is ignored, and a request below the top is
                // dropped. With [Idle], Play(Walk) replaces Idle and Play(Idle) does nothing.
                if (layer > playingAnimations.Count - 1 || (layer == playingAnimations.Count - 1 && type != playingAnimations[layer]))
                {
                    ForcePlay(type, layer, loop, startFrame);
                }
            }
            else
            {
                Debug.LogWarning("could not find animation: " + type);
            }
        }

        internal void ForcePlay(AnimationTriggerType type, int layer = 0, bool loop = true, int startFrame = 0)
        {
            AnimationTemplate animation = GetAnimation(type);

            if (animation != null)
            {
                // A layer above the stack is pushed and started fresh.
                if (layer > playingAnimations.Count - 1)
                {
                    ShouldLoop = loop;
                    isPlaying = true;
                    CurrentFrame = startFrame;
                    UpdateSprite(animation, CurrentFrame);
                    playingAnimations.Add(type);
                    RestartRun(animation, startFrame);
                }
                else if (layer == playingAnimations.Count - 1)
                {
                    // On the same top layer, the type is replaced and restarted at startFrame.
                    ShouldLoop = loop;
                    isPlaying = true;
                    CurrentFrame = startFrame;
                    UpdateSprite(animation, CurrentFrame);
                    playingAnimations[layer] = type;
                    RestartRun(animation, startFrame);
                }
                else
                {
                    // A lower layer is swapped silently; nothing is shown or restarted until the
                    // layers above it are removed.
                    playingAnimations[layer] = type;
                }
            }
        }

        private void RestartRun(AnimationTemplate animation, int startFrame)
        {
            animationTime = startFrame;
            if (playRoutine != null)
            {
                // An earlier non-looping run would otherwise keep stepping and later pop its
                // layer.
                StopCoroutine(playRoutine);
            }
            // ShouldLoop must already hold the new run's value, which ForcePlay sets first,
            // because it decides whether a coroutine starts.
            playRoutine = ShouldLoop ? null : StartCoroutine(PlayAnimation(animation));
        }

        internal bool IsPlaying(AnimationTriggerType type)
        {
            // Checks every layer, not only the top.
            for (int i = 0; i < playingAnimations.Count; i++)
            {
                if (playingAnimations[i] == type)
                {
                    return true;
                }
            }

            return false;
        }

        internal AnimationTemplate GetAnimation(AnimationTriggerType type)
        {
            // Linear scan that returns the first template of that type, or null.
            foreach (var animation in animations)
            {
                if (animation.type == type)
                {
                    return animation;
                }
            }

            return null;
        }

        /// <summary>
        /// Coroutine that steps frames on its own timer and pops its layer when a non-looping run
        /// reaches the last frame. ForcePlay starts it for non-looping runs; OnEnable restarts it.
        /// </summary>
        IEnumerator PlayAnimation(AnimationTemplate animation)
        {
            float timer = 0f;
            // A 12 fps animation waits about 0.083 seconds per frame.
            float delay = 1f / animation.fps;

            // Non-looping runs end on the last sprite index, so a 6-sprite run stops once
            // CurrentFrame reaches 5.
            while (ShouldLoop || CurrentFrame < animation.sprites.Length - 1)
            {
                while (timer < delay)
                {
                    timer += Time.deltaTime;
                    yield return null;
                }

                // A long frame can advance several sprites at once: 0.2 s at 12 fps steps twice
                // and carries the remainder forward.
                while (timer >= delay)
                {
                    timer -= delay;
                    NextFrame(animation);
                }

                UpdateSprite(animation, CurrentFrame);
            }

            //stop animation AFTER its done playing
            if (playingAnimations.Remove(animation.type) && playingAnimations.Count > 0)
            {
                // After the finished layer is removed, the layer now on top is shown from its
                // first sprite and loops.
                ShouldLoop = true;
                CurrentFrame = 0;
                animationTime = 0f;
                UpdateSprite();
            }
        }

        private void NextFrame(AnimationTemplate animation)
        {
            // Triggers are compared against the incremented frame, before any wrap or clamp, so a
            // trigger at frame 0 is not matched on this path.
            CurrentFrame++;

            for (int i = 0; i < animation.triggers.Length; i++)
            {
                //Check for events
                if (animation.triggers[i].frame == CurrentFrame)
                {
                    // SendMessageUpwards calls the method named by the trigger on this object and
                    // its parents.
                    gameObject.SendMessageUpwards(animation.triggers[i].name);
                }
            }

            if (CurrentFrame >= animation.sprites.Length)
            {
                if (ShouldLoop)
                {
                    CurrentFrame = 0;
                }
                else
                {
                    // Non-looping runs hold the final sprite.
                    CurrentFrame = animation.sprites.Length - 1;
                }
            }
        }

        private void UpdateSprite()
        {
            // Shows frame 0 of the top layer; called after a layer pops.
            UpdateSprite(GetAnimation(CurrentAnimationType), 0);
        }

        private void UpdateSprite(AnimationTemplate animation, int frame)
        {
            // Expects a non-null template and a frame within its sprite array.
            spriteRenderer.sprite = animation.sprites[frame];
        }

        public int GetFacing()
        {
            // Returns -1 when flipped to face left, and 1 otherwise.
            return spriteRenderer.flipX ? -1 : 1;
        }

        public void FlipTo(float dir)
        {
            // A zero direction faces right.
            spriteRenderer.flipX = dir < 0f;
        }

        public void FlipTo(Vector3 position)
        {
            // Faces left when the point lies to the left of this transform.
            spriteRenderer.flipX = position.x < transform.position.x;
        }

        #region AnimationMethods
        /// <summary>
        /// This override and the other empty ones below leave their action with no effect on the
        /// sprite.
        /// </summary>
        protected override void SetStruckCount(int count)
        {
        }

        protected override void SetSpeed(float speed)
        {
        }

        protected override void UpdateHealth01(float health01)
        {
        }

        protected override void Laughing(bool isLaughing)
        {
        }

        protected override void Hammernado(bool value)
        {
        }

        protected override void Attack(String trigger)
        {

            // The trigger name is not used; attacks play on overlay layer 1 without looping.
            Play(AnimationTriggerType.Attack, 1, false);
        }

        protected override void Throw()
        {
        }

        protected override void Windup()
        {
            
        }

        protected override void Lunge()
        {
            
        }

        protected override void BeginGroundPound()
        {
        }

        protected override void GroundPoundHit()
        {
        }

        protected override void JumpAttack()
        {
            
        }

        protected override void Turn(bool value)
        {
        }

        protected override void Roll()
        {
            
        }

        protected override void Slide()
        {
            
        }

        protected override void Kick()
        {
            Play(AnimationTriggerType.Kick, 1, false);
        }

        protected override void Jump()
        {
            Play(AnimationTriggerType.Jump, 1, false);
        }

        protected override void Hit()
        {
            Play(AnimationTriggerType.Hit, 1, false);
        }

        protected override void Block()
        {
        }

        protected override void Ability()
        {
            Play(AnimationTriggerType.Ability, 1, false);
        }

        protected override void GetUp()
        {
            
        }

        protected override void Heft()
        {
        }
        protected override void GroundFlop(bool value)
        {
            
        }

        protected override void HeftedFlop(bool value)
        {
        }
        
        protected override void Slammed(bool value)
        {
           
        }

        protected override void Sprint(bool isSprinting)
        {
           
        }

        protected override void Waiting(bool isWaiting)
        {
        }

        protected override void InAir(bool isWaiting)
        {
        }

        protected override void Hefting(bool isHefting)
        {
        }

        protected override void ResetAnimation()
        {
            
        }
        
        protected override void ClimbIn(bool isLaughing)
        {
        }

        protected override void Move(Vector2 move)
        {
            // Blocks locomotion while the stack holds only action layers; once any layer is Idle,
            // Walk or None, it continues.
            if (playingAnimations.Count > 0 && !IsPlaying(AnimationTriggerType.Idle) && !IsPlaying(AnimationTriggerType.Walk) && !IsPlaying(AnimationTriggerType.None))
            {
                return;
            }

            if (move == Vector2.zero)
            {
                // Uses layer 0, so while an overlay is on top, Play ignores the call and the base
                // layer stays as it was.
                Play(AnimationTriggerType.Idle);
            }
            else
            {
                Play(AnimationTriggerType.Walk);
            }
        }
        #endregion
    }

}
