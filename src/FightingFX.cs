/*
 * Spawns one-shot hit, super-hit, stun and consumable-use effects through a scene-wide singleton.
 * Each sound builds a throwaway GameObject with an AudioSource, plays at MSound.volume and is
 * destroyed after three seconds. Particles are instantiated from prefabs at the given position and
 * scheduled for destruction.
 */
using UnityEngine;
using UnityEngine.UI;

public class FightingFX : MonoBehaviour {

    /// <summary>
    /// Falls back to a scene search when read before any Awake has run; each Awake then replaces
    /// the cached instance with its own.
    /// </summary>
    public static FightingFX Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<FightingFX>();
            }
            return _instance;
        }
    }
    private static FightingFX _instance;

    private void Awake() {
        _instance = this;
    }

    [SerializeField]
    private AudioClip[] _hitSounds;

    [SerializeField]
    private AudioClip _superHitSound;

    [SerializeField]
    private AudioClip _useConsumablesSound;

    [SerializeField]
    private ParticleSystem _hitParticles, _superParticles, _stunParticles, _useHealthConsumablesParticles, _useEnergyConsumablesParticles;

    void Start() {
    }

    public void CreateHitFX(Vector3 position) {
        AudioSource audioSource = new GameObject("HitAudio").AddComponent<AudioSource>();
        // Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
        // Length-1; the array needs at least one clip.
        audioSource.clip = _hitSounds[Random.Range(0, _hitSounds.Length)];
        audioSource.spatialBlend = 0.5f;
        audioSource.minDistance = 10;
        audioSource.maxDistance = 30;
        audioSource.pitch = Random.Range(0.7f, 1.3f);
        audioSource.volume = MSound.volume;
        audioSource.Play();
        // The audio object is removed after 3 seconds whatever the clip length, so a longer clip
        // is cut off.
        Destroy(audioSource.gameObject, 3);

        var particles = Instantiate(_hitParticles, position, Quaternion.identity);
        Destroy(particles.gameObject, particles.main.duration);
    }

    public void CreateSuperFX(Vector3 position) {
        AudioSource audioSource = new GameObject("SuperHitAudio").AddComponent<AudioSource>();
        audioSource.clip = _superHitSound;
        audioSource.spatialBlend = 0.5f;
        audioSource.minDistance = 10;
        audioSource.maxDistance = 30;
        audioSource.pitch = Random.Range(0.7f, 1.3f);
        audioSource.volume = MSound.volume;
        audioSource.Play();
        Destroy(audioSource.gameObject, 3);

        var particles = Instantiate(_superParticles, position, Quaternion.identity);
        Destroy(particles.gameObject, particles.main.duration);
    }

    public ParticleSystem CreateStunFX(Vector3 position, float lifeTime) {
        // Keeps the prefab's own rotation rather than identity, and returns the instance so the
        // caller can move or destroy it before lifeTime ends.
        var particles = Instantiate(_stunParticles, position, _stunParticles.gameObject.transform.rotation);
        Destroy(particles.gameObject, lifeTime);
        return particles;
    }

    public void CreateUseConsumablesEffect(Vector3 position, ItemInventory.TypeAction consumableType) {
        // Energy particles are the default, so any TypeAction other than Health gets the energy
        // effect.
        ParticleSystem particles = _useEnergyConsumablesParticles;
        switch (consumableType) {
            case ItemInventory.TypeAction.Health:
                particles =_useHealthConsumablesParticles;
                break;
            case ItemInventory.TypeAction.Energy:
                particles = _useEnergyConsumablesParticles;
                break;
        }

        AudioSource audioSource = new GameObject("UseConsumablesAudio").AddComponent<AudioSource>();
        audioSource.clip = _useConsumablesSound;
        audioSource.spatialBlend = 0.5f;
        audioSource.minDistance = 10;
        audioSource.maxDistance = 30;
        audioSource.volume = MSound.volume;
        audioSource.Play();
        Destroy(audioSource.gameObject, 3);

        // The sound still plays when no particle prefab is assigned; only the spawn is skipped.
        if (particles != null) {
            var spawnedParticles = Instantiate(particles, position, Quaternion.identity);
            Destroy(spawnedParticles.gameObject, spawnedParticles.main.duration);
        }
    }
}
