/*
 * View that ends a match through the injected match state. Win awards one Tests currency and ends
 * the match as Won, while Lose ends it as Lost.
 */
using UnityEngine;

namespace TabTale
{
    public class GameController : GameView
    {
        [HideInInspector]
        public SpriteRenderer Background;

        [Inject]
		public CurrencyStateModel currenyStateModel { get; set; }	

		[Inject]
		public MatchStateModel matchStateModel { get; set; }

		protected override void Awake()
        {
            base.Awake();
		}

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
		}

		// Update is called once per frame
		void Update()
        {
		}

		public void Play ()
        {
		}

		public void Win()
        {
            // The currency is increased before EndMatch, so the earned amount is already in the
            // match state when the match ends.
            matchStateModel.IncreaseCurrencyEarned (Currency.Tests, 1);
			matchStateModel.EndMatch (MatchStatus.Won);
		}

		public void Lose()
        {
			matchStateModel.EndMatch (MatchStatus.Lost);
		}

        void OnDestroy()
        {
            // Frees assets that are no longer referenced once this controller is destroyed.
            Resources.UnloadUnusedAssets();
        }
	}
}
