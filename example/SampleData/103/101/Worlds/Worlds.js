{
  "PMWorldsListList": [
    {
      "ID": "animals", "WorldId": 201, "Name": "Animals", "FileName": "Animals.js", "ImgPath": "animals.png",
      "PriceOfUnlocking": 0, "CompleteBonus": 10, "PMPacks": null, "PackAmount": 2, "StarAmount": 20, "ChallengeAmount": 5,
      "Theme": "classic", "CollectionGroup": { "CollectionPriority": 1, "CollectionGroupName": "Nature" }
    },
    {
      "ID": "ocean", "WorldId": 202, "Name": "Ocean", "FileName": "Ocean.js",
      "PriceOfUnlocking": 8, "CompleteBonus": 10, "PMPacks": null, "PackAmount": 2, "StarAmount": 18, "ChallengeAmount": 4,
      "Theme": "classic", "CollectionGroup": { "CollectionPriority": 2, "CollectionGroupName": "Nature" }
    },
    {
      "ID": "space", "WorldId": 203, "Name": "Space", "FileName": "Space.js",
      "PriceOfUnlocking": 30, "CompleteBonus": 10, "PMPacks": null, "PackAmount": 3, "StarAmount": 30, "ChallengeAmount": 6,
      "Theme": "space", "CollectionGroup": { "CollectionPriority": 1, "CollectionGroupName": "Sky" }
    }
  ],
  "CollectionGroupPriorityTable": [
    { "CollectionGroupPriority": 1, "CollectionGroupName": "Nature" },
    { "CollectionGroupPriority": 2, "CollectionGroupName": "Sky" }
  ]
}
