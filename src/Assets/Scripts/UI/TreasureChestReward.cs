/*
 * Treasure-chest scene. On enable, the chest sways, three rewards are picked, the UI EventSystem
 * is disabled and the music is lowered. A tap or click opens the chest through a timed set of
 * tweens. After onRewardAvailable, the next tap passes the rewards to the multi-reward screen and
 * deactivates the object. _state decides what a tap does. OnDisable restores every part's saved
 * transform, the light, the lock's physics, the music and the EventSystem, so the chest can be
 * shown again.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class TreasureChestReward : MonoBehaviour {
	public GameObject ChestLid;
	public GameObject Chest;
	public Light ChestLight;
	public Rigidbody Lock;
	public SpriteRenderer Reward1;
	public SpriteRenderer Reward2;
	public SpriteRenderer Reward3;
	public ParticleSystem ParticleSystem;
	public ParticleSystem ParticleSystemDust;
	public TextMeshPro Description;
	enum State{
		BeforeOpen,
		Opening,
		RewardReady
	}
	State _state;

	List<string> _rewards = new List<string>();
	Transform[] _parts;
	Vector3[][] _closedParts;
	float _lightIntensity;

	void Awake(){
		_parts = new Transform[] { Chest.transform, ChestLid.transform, Lock.transform, Reward1.transform, Reward2.transform, Reward3.transform };
		// Each snapshot row holds position, euler angles and scale, in the same order as _parts,
		// for OnDisable to restore.
		_closedParts = System.Array.ConvertAll(_parts, p => new Vector3[] { p.localPosition, p.localEulerAngles, p.localScale });
		_lightIntensity = ChestLight.intensity;
	}

	void OnEnable(){
		_state = State.BeforeOpen;
		Vector3 rot = Chest.transform.eulerAngles;
		// The chest starts at -75 and yoyos forever to -105, swaying between the two angles.
		rot.y = -75;
		Chest.transform.eulerAngles = rot;
		rot.y = -105;
		Chest.transform.DORotate(rot, 5).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
		pickRewards();
		Description.text = Translations.translate("treasure_chest_tap_to_open");
		GlobalUICanvas.Inst.PanelIsOpen("treasurechest");
		SoundController.changeVolume("music", 0.2f * SettingsScreen.StoredMusicVolume, 1f);
		// This disables the EventSystem so the UI ignores input; Update reads input directly, so
		// the chest still reacts.
		blockUI(true);
	}

	void pickRewards() {
		List<string> possibleRewards = new List<string>();
		possibleRewards.Add("coins:100");
		possibleRewards.Add("coins:200");
		possibleRewards.Add("coins:300");
		possibleRewards.Add("item:potion_coins");
		possibleRewards.Add("item:ring_fire");
		possibleRewards.Add("item:ring_water");
		possibleRewards.Add("item:ring_wind");
		possibleRewards.Add("item:ring_earth");
		// Energy rewards are offered only while unlimited energy is off, giving 11 choices instead
		// of 8.
		if(!Storage.HasUnlimitedEnergy) {
			possibleRewards.Add("item:potion_energy");
			possibleRewards.Add("item:energy_50");
			possibleRewards.Add("item:energy_100");
		}
		// The three picks are independent, so duplicates can occur.
		_rewards.Add(possibleRewards[Random.Range(0, possibleRewards.Count)]);
		_rewards.Add(possibleRewards[Random.Range(0, possibleRewards.Count)]);
		_rewards.Add(possibleRewards[Random.Range(0, possibleRewards.Count)]);

		RewardParser rewardParser = GameObject.Find("RewardParser").GetComponent<RewardParser>();
		Reward1.sprite = rewardParser.GetSpriteForReward(_rewards[0]);
		Reward2.sprite = rewardParser.GetSpriteForReward(_rewards[1]);
		Reward3.sprite = rewardParser.GetSpriteForReward(_rewards[2]);
	}

	void Update () {
		// Taps during Opening are ignored, so the 2.5 s animation cannot be cut short.
		if(Input.touchCount > 0 || Input.GetMouseButtonDown(0)) {
			switch(_state) {
				case State.BeforeOpen:
					Description.text = string.Empty;
					openChest();
					break;
				case State.Opening:
					break;
				case State.RewardReady:
					SceneController.Inst.showMultiRewardScreen(_rewards, RewardScreen.RewardSource.chest);
					gameObject.SetActive(false);
					break;
			}
		}
	}

	void openChest() {
		_state = State.Opening;
		SoundController.playSound("timpani_roll");
		// The x scale is used for all three axes.
		Vector3 origScale = new Vector3(Chest.transform.localScale.x, Chest.transform.localScale.x, Chest.transform.localScale.x);
		// Timeline: shaking and stretching run from 0 to 2.5 s. At 1.7 s the lock is released and
		// particles start. At 2.0 s the lid flips, the chest springs back and the rewards fly out.
		// At 2.5 s taps are accepted again. The light fades over 6 s.
		float delay1 = 2.5f;
		ChestLid.transform.DOShakePosition(delay1, new Vector3(0.02f, 0.02f, 0.02f), 50);
		Chest.transform.DOShakePosition(delay1, 0.05f, 10);
		Lock.transform.DOShakePosition(delay1 - 0.5f, 0.03f, 30);

		Chest.transform.DOScale(new Vector3(origScale.x, 4, 3), delay1).SetEase(Ease.OutCirc);
		ChestLid.transform.DOLocalRotate(new Vector3(0, 0, -150), 0.5f).SetDelay(delay1-0.5f).SetEase(Ease.OutBounce);
		Chest.transform.DOScale(origScale, 2).SetDelay(delay1-0.5f).SetEase(Ease.OutElastic);
		ChestLight.DOIntensity(0, 6f).SetEase(Ease.InQuad);
		DOVirtual.DelayedCall(delay1 - 0.8f, doLockStuff);
		DOVirtual.DelayedCall(delay1 - 0.8f, ParticleSystem.Play);
		DOVirtual.DelayedCall(delay1 - 0.8f, ParticleSystemDust.Play);
		tweenReward(Reward1, -2, delay1 - 0.5f);
		tweenReward(Reward2, 0, delay1 - 0.5f);
		tweenReward(Reward3, 2, delay1 - 0.5f);

		DOVirtual.DelayedCall(delay1, onRewardAvailable);
	}

	void tweenReward(SpriteRenderer a_reward, float a_moveX, float a_delay){
		Vector3 endMove = a_reward.transform.localPosition;
		endMove.x += a_moveX;
		endMove.y += 3.4f;
		// The scale makes the sprite 3 units wide; e.g. a current width of 1.5 gives a scale of 2.
		float rScale = 3 / a_reward.bounds.size.x;
		Vector3 rScale3 = new Vector3(rScale, rScale, rScale);
		a_reward.transform.localScale = rScale3;
		a_reward.transform.DOScaleY(a_reward.transform.localScale.x, 0.5f).SetDelay(a_delay);
		// Each reward rises 3.4 and shifts sideways by a_moveX. Its bob then starts between 0.8
		// and 1.2 s after the delay, so the three rewards bob out of step.
		a_reward.transform.DOLocalMove(endMove, 1f).SetEase(Ease.OutElastic).SetDelay(a_delay);
		a_reward.transform.DOLocalMoveY(endMove.y + 0.5f, 2f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetDelay(Random.Range(a_delay + 0.8f, a_delay + 1.2f));
	}

	void onRewardAvailable() {
		_state = State.RewardReady;
		Description.text = Translations.translate("treasure_chest_tap_to_close");
	}

	void doLockStuff() {
		// With physics enabled, a backward push applied off-centre knocks the lock loose.
		Lock.isKinematic = false;
		Lock.AddForceAtPosition(Vector3.forward * -100, new Vector3(0, 0.5f, 0.1f));
	}

	void blockUI(bool a_block) {
		EventSystem eventSys = GameObject.Find("EventSystem").GetComponent<EventSystem>();
		eventSys.enabled = !a_block;
	}

	void OnDisable() {
		GlobalUICanvas.Inst.PanelIsClosed("treasurechest");
		SoundController.changeVolume("music", SettingsScreen.StoredMusicVolume, 2f);
		blockUI(false);
		// Tweens are killed before restoring, so the infinite sway and bob do not keep moving the
		// reset parts.
		for(int p = 0; p < _parts.Length; p++) {
			_parts[p].DOKill();
			_parts[p].localPosition = _closedParts[p][0];
			_parts[p].localEulerAngles = _closedParts[p][1];
			_parts[p].localScale = _closedParts[p][2];
		}
		Lock.isKinematic = true;
		ChestLight.DOKill();
		ChestLight.intensity = _lightIntensity;
	}
}
