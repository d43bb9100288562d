-- StrokePleb: the everyday customer's taste. Each criterion is a condition over the painting's score that,
-- when it holds, makes the customer dislike the painting and say one of its lines.
function initialize()
  addCriteria("score.originality < 0.2", { "Hey, I've seen this one before!", "Isn't that a copy of the one next to it? Silly!" })
  addCriteria("score.colorComplexity < 0.02", { "A bit dull, isn't it?", "It needs way more colour." })
end

bidDialogue = { "Love it! Will you take my offer?", "That would look silly-grand in my hallway." }

function onEvaluatePainting(score, res)
  return res
end
