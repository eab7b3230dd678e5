/*
 * Drains hit points with machine-gun damage; at zero it starts a child particle emitter, waits
 * detonationDelay seconds, then broadcasts Detonate, which removes the object, plays explosion
 * particles and sound, and spawns a wreck that keeps the same motion.
 */
using UnityEngine;

public class DamageReceiver : MonoBehaviour 
{
	public float hitPoints = 100.0F;
	public float detonationDelay;
	public Rigidbody deadReplacement;
	public AudioClip explosionFX;
	public Transform explosion;
	private Vector3 explodePos;
	
	public void MachineGunDamage(float damage)
	{
		// Once dead, further hits are ignored, so the detonation is scheduled only once.
		if(hitPoints<=0) return;
		hitPoints-=damage;
		if(hitPoints<=0)
		{
			var emitter = GetComponentInChildren(typeof(ParticleEmitter)) as ParticleEmitter;
			if(emitter)
			{
				emitter.emit=true;
			}
			Invoke("DelayedDetonate",detonationDelay);
		}
	}
	void DelayedDetonate()
	{
		// BroadcastMessage also runs Detonate on child components that define it.
		BroadcastMessage("Detonate");
	}
	void Detonate()
	{
		// Destroy ourselves
		Destroy(gameObject);
		
		if (explosion)
		{
			foreach(Transform t in explosion)
			{
				if(t.name == "Shockwave"){
					// The shockwave sits 0.15 units below the object, and the other effects sit
					// 0.1 units above it.
					explodePos = new Vector3(transform.position.x, transform.position.y - 0.15f, transform.position.z);
					t.particleEmitter.transform.position = explodePos ;
				}
				else
				{
					explodePos = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
					t.particleEmitter.transform.position = explodePos ;
				}
				t.particleEmitter.transform.rotation = Quaternion.FromToRotation(Vector3.up, transform.up);
				
								
				t.particleEmitter.Emit();
			}
		}
		audio.clip = explosionFX;
		// Pitch falls between 75% and 100% of the time scale, so slow motion lowers it.
		audio.pitch = Random.Range (0.75f * Time.timeScale, 1.0f * Time.timeScale);
		audio.Play();
		// Create dead replacement
		
		if(deadReplacement)
		{
			var deadClone = Instantiate(deadReplacement, transform.position, transform.rotation) as Rigidbody;
			// Copy speed
			deadClone.velocity = rigidbody.velocity;
			deadClone.angularVelocity = rigidbody.angularVelocity;
			
			// Destroy after 4 seconds
			Destroy (deadClone.gameObject, 4); 
		}
		
		// Stop emitting particles in any children
		var emitter = GetComponentInChildren(typeof(ParticleEmitter)) as ParticleEmitter;
		if (emitter)
		{
			emitter.emit = false;
			// Detaching the emitter keeps it from being destroyed with the parent, so its
			// particles can fade out.
			emitter.transform.parent = null;
		}
	}
}
