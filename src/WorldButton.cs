using Assets.Code.Models;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Assets.Code
{
    /// <summary>
    /// Shows one world in a selection screen. setWorld styles the button from the world's binding
    /// and gives it an unlocked, timed-unlock or locked look. tick, called from outside, refreshes
    /// the countdown and rebuilds the button when the timed state changes. Update loops a car
    /// driving across a masked area while the world is locked. Awake must run before setWorld,
    /// which uses its tween, and setIndex should run before the car loop, since it gives the mask
    /// and a copied car material the same stencil value.
    /// </summary>
    public class WorldButton : MonoBehaviour
    {
        [SerializeField] private Text label;
        [SerializeField] private Text unlockLabel;
        [SerializeField] private Image background;
        [SerializeField] private Image lockImage;
        [SerializeField] private GameObject effects;
        [SerializeField] private RectTransform innerElement;

        [SerializeField] private GameObject timer;
        [SerializeField] private Image clockBack;
        [SerializeField] private Image colorFront;
        [SerializeField] private Text timeText;

        [SerializeField] private Renderer mask;

        [SerializeField] private Transform carStartPos;
        [SerializeField] private Transform carEndPos;
        [SerializeField] private Material carMaterial;

        [SerializeField] private float carAnimationDuration;
        [SerializeField] private float carAnimationDelay;
        [SerializeField] private float carScale = 15;
        
        /// <summary>
        /// Clicks on the background image, forwarded by a UIClickForwarder added in Awake; null
        /// before Awake.
        /// </summary>
        public IObservable<Unit> onClick;
        private Tweener tween;
        private WorldModel world;
        private bool activeTimer;
        private int index;

        public void Awake()
        {
            onClick = background.gameObject.AddComponent<UIClickForwarder>().onClick;
            // Moves the inner element to local y 50 over one second and back, looping without end;
            // it starts paused and plays only for unlocked worlds.
            tween = innerElement.DOLocalMoveY(50, 1).SetLoops(-1, LoopType.Yoyo).Pause();
        }

        public void setIndex(int index)
        {
            this.index = index;
            mask.material.SetInt("_Stencil", index);
            // The material is copied so the stencil set here changes only this button's cars, not
            // the shared asset.
            carMaterial = new Material(carMaterial);
            carMaterial.SetInt("_Stencil", index);
        }

        public void setWorld(WorldModel world)
        {
            // Drops a car left from the previous loop, since the state set below restarts the
            // animation.
            if (car != null) Destroy(car.gameObject);

            this.world = world;
            var b = world.binding;
            label.color = b.worldTextColor;
            F.opt(label.GetComponent<Shadow>()).each(o => o.effectColor = b.worldTextOutline);
            unlockLabel.color = b.worldTextColor;
            F.opt(unlockLabel.GetComponent<Shadow>()).each(o => o.effectColor = b.worldTextOutline);
            label.text = b.label;
            background.sprite = b.worldButton;
            var isUnlocked = world.isUnlocked || world.isUnlockedTimed;
            // A temporary unlock still counts as unlocked, but the countdown shows only while no
            // permanent unlock exists.
            activeTimer = world.isUnlockedTimed && !world.isUnlocked;
            effects.SetActive(!isUnlocked);

            clockBack.color = b.levelButtonColor;
            timeText.color = b.worldTextColor;
            F.opt(timeText.GetComponent<Shadow>()).each(o => o.effectColor = b.worldTextOutline);

            timer.SetActive(activeTimer);
            if (activeTimer)
            {
                tickTimer();
            }

            unlockLabel.gameObject.SetActive(!isUnlocked);
            if (isUnlocked)
            {
                lockImage.sprite = b.playIcon;
                background.color = Color.white;
                // Starting each button at a random point in the bob keeps unlocked buttons from
                // moving in step.
                tween.Goto(Random.value);
                tween.Play();
                // -1 stops Update's car loop.
                animationState = -1;
            }
            else
            {
                lockImage.sprite = b.lockIcon;
                foreach (var i in effects.GetComponentsInChildren<Image>(true))
                {
                    i.color = b.lockColor;
                }
                // Rewind returns the inner element to its start position before the tween is
                // paused.
                tween.Rewind(true);
                tween.Pause();
                animationState = 2;
                // Odd indexes wait half a cycle before their first car; with delay 2 and duration
                // 4, index 1 starts 3 s later while index 0 starts at once.
                nextStateTime = Time.time + index%2 *(carAnimationDelay + carAnimationDuration)/2;
            }
        }

        private void tickTimer()
        {
            // Seconds left, rounded up, are split into days, hours, minutes and seconds; 3725 s
            // shows "1 h" and 125 s shows "2:05".
            var sec = Mathf.CeilToInt(world.tempUnlockTime - Time.time);
            var s = sec % 60;
            sec /= 60;
            var min = sec % 60;
            sec /= 60;
            var h = sec % 24;
            sec /= 24;
            var d = sec;
            string timeString;
            // Only the largest nonzero unit is shown, except below an hour, where minutes and
            // seconds appear together.
            if (d > 0)
            {
                timeString = d + " d";
            }
            else if (h > 0)
            {
                timeString = h + " h";
            }
            else
            {
                timeString = min + ":" + s.ToString("D2");
            }
            timeText.text = timeString;
        }

        public void tick()
        {
            if (world == null) return;
            // A permanently unlocked world with no timer on screen needs no refresh.
            if (world.isUnlocked && !activeTimer) return;
            // When a timed unlock starts or ends, or the world is unlocked for good during one,
            // the whole button is rebuilt, and this also resets the car animation.
            if (activeTimer != (world.isUnlockedTimed && !world.isUnlocked))
            {
                setWorld(world);
            }
            // After a possible rebuild, a locked world or a permanent unlock has no countdown to
            // update.
            if (!activeTimer) return;

            tickTimer();
        }

        /// <summary>
        /// Car loop state: -1 off, 0 spawn a car, 1 car moving, 2 waiting until nextStateTime.
        /// </summary>
        private int animationState;

        private CarSprites car;
        /// <summary>
        /// End time of the current state 1 move or state 2 wait.
        /// </summary>
        private float nextStateTime;
        private float moveDuration;
        internal void Update()
        {
            if (animationState == -1) return;
            if (world == null) return;
            if (animationState == 0)
            {
                // A random car from the world's binding is copied under the mask's parent at the
                // start point, scaled, and put on layer 5 with all its children.
                car = Instantiate(world.binding.cars.random().get);
                car.transform.SetParent(mask.transform.parent);
                car.transform.position = carStartPos.position;
                car.transform.localScale = Vector3.one*carScale;
                car.gameObject.setLayerRecursively(5);

                var rens = car.GetComponentsInChildren<SpriteRenderer>();
                foreach (var r in rens)
                {
                    // The car's sprites share the copied material, so they use the same stencil
                    // value as this button's mask.
                    r.sharedMaterial = carMaterial;
                }

                moveDuration = carAnimationDuration;
                nextStateTime = Time.time + moveDuration;
                animationState = 1;
            }
            else if (animationState == 1)
            {
                var startTime = nextStateTime - moveDuration;
                // p is the fraction of the move done; 1 s into a 4 s move gives 0.25. Lerp clamps
                // p, so a late frame leaves the car at the end point.
                var p = (Time.time - startTime)/moveDuration;
                car.transform.position = Vector3.Lerp(carStartPos.position, carEndPos.position, p);
                // The per-frame wheel turn is scaled so a whole move adds up to -700, whatever its
                // duration.
                car.rotateWheels(Time.deltaTime*-700f/moveDuration);

                if (Time.time > nextStateTime)
                {
                    Destroy(car.gameObject);
                    animationState = 2;
                    // A new car spawns once carAnimationDelay has passed.
                    nextStateTime = Time.time + carAnimationDelay;
                }                
            }
            else if (animationState == 2)
            {
                if (Time.time > nextStateTime)
                {
                    animationState = 0;
                }
            }
        }
    }
}
