/*
 * A spinning pickup that is either a plain coin or a typed ability token. Collecting it as the
 * player awards a coin or an ability, plays a particle and hides the mesh. While hidden, Update
 * counts retrieveTimer down and restore shows it again. Tokens pick a new random type and mesh
 * each time they come back. A retrieveSpeed of -1 marks a one-shot pickup that never comes back.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
    public bool isToken;
    public string type;

    public float rotateSpeed;
    Transform mesh;

    public float retrieveSpeed;
    float retrieveTimer;

    [HideInInspector]
    public bool isDed;

    
    private void Start()
    {
        retrieveTimer = retrieveSpeed;

        // The first child holds the visible mesh, and every show, hide and spin goes through it.
        if (transform.childCount != 0)
        {
            mesh = transform.GetChild(0);
        }

        restore();

        // restore returns early for one-shot pickups, so their mesh for the preset type is applied
        // here instead.
        if (retrieveSpeed == -1)
        {
            setMesh();
        }
    }

    public void selectType()
    {
        // A roll of 1 to 10 gives boost on 1–2 (20%), fire on 3–5 (30%), shock on 6–8 (30%) and
        // health on 9–10 (20%).
        int roll = Random.Range(1, 11);

        if (roll <= 2)
        {
            type = "boost";
        }
        else if (roll <= 5)
        {
            type = "fire";
        }
        else if (roll <= 8)
        {
            type = "shock";
        }
        else
        {
            type = "health";
        }
    }

    public void setMesh()
    {
        Mesh tokenMesh = null;

        if (type == "shock")
        {
            tokenMesh = GameManager.main.shockTokenMesh;
        }
        else if(type == "fire")
        {
            tokenMesh = GameManager.main.fireTokenMesh;
        }
        else if (type == "boost")
        {
            tokenMesh = GameManager.main.boostTokenMesh;
        }
        else if (type == "health")
        {
            tokenMesh = GameManager.main.healthTokenMesh;
        }

        // For an unrecognised type, the current mesh is left as it is.
        if (tokenMesh == null)
        {
            return;
        }

        mesh.GetComponent<MeshFilter>().mesh = tokenMesh;
    }

    public void Update()
    {
        // Tokens spin about the vertical axis, and coins spin about their x axis.
        if (isToken)
        {
            mesh.Rotate(0 ,rotateSpeed * Time.deltaTime, 0);
        }
        else
        {
            mesh.Rotate(rotateSpeed * Time.deltaTime, 0, 0);
        }

        // The countdown only runs while the pickup is hidden, and reaching zero brings it back.
        if (isDed)
        {
            retrieveTimer -= Time.deltaTime;
            if (retrieveTimer <= 0)
            {
                restore();
            }
        }
    }

    public void restore()
    {
        if (retrieveSpeed == -1) { return; }
        // The timer is reset here so the next hide starts a full wait.
        retrieveTimer = retrieveSpeed;
        isDed = false;
        mesh.gameObject.SetActive(true);

        if (!isToken)
        {
            return;
        }

        selectType();
        setMesh();
    }

    public void collect(bool isPlayer)
    {
        // A hidden pickup cannot be collected twice.
        if (isDed)
        {
            return;
        }

        if (isPlayer)
        {
            if (isToken)
            {
                // Each type gets its own particle index, and an unknown type falls back to index
                // 0.
                int particleIndex = 0;

                GameManager.main.increaseAbility(type);

                if (type == "shock")
                {
                    particleIndex = 2;
                }
                else if (type == "boost")
                {
                    particleIndex = 3;
                }
                else if (type == "fire")
                {
                    particleIndex = 4;
                }
                else if (type == "health")
                {
                    particleIndex = 7;
                }

                ParticleManager.main.play(transform.position + Vector3.up, particleIndex);

                isDed = true;
                mesh.gameObject.SetActive(false);
            }
            else
            {
                GameManager.main.increaseCurrCoin(1);
                ParticleManager.main.play(transform.position, 6);

                isDed = true;
                mesh.gameObject.SetActive(false);
            }
        }
        else
        {
            // When something other than the player touches a token, only a particle plays; nothing
            // is awarded and the token stays visible.
            if (isToken)
            {
                ParticleManager.main.play(transform.position + Vector3.up, 3);
            }
        }

    }
}
