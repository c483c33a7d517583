/*
 * Editor-created asset holding one car's mesh, its driving, health and damage stats, its cost and
 * its drag.
 */
using UnityEngine;

[CreateAssetMenu(fileName ="NewCar", menuName ="Create New Car Type")]
[System.Serializable]
public class CarType : ScriptableObject
{
    public Mesh mesh;

    [Header("Stats")]
    public float accelerationSpeed;
    public float moveSpeed;
    public float steerSpeed;
    public float health;
    
    [Space]
    public float damage;
    
    [Space]
    public int cost;
    public float drag = 1.2f;
}
